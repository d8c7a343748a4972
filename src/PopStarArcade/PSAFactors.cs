using UnityEngine;
using System;

using NorneFen;

namespace PopStarArcade {

//----------------------------------------------------------------------
public class PSAFactors : DataContainer {
	
	private int					mTargetScore;
	private int 				mScore;

	public int					stageScore {
		/**
			@desc Get scores in current stage.
			@return Current stage scores.
		*/
		get { return finalScore - startScore; }
	}

	[DataObservable]
	public int					targetScore {
		set {
			if (mTargetScore == value)
				return;
			
			mTargetScore = value;
			// A new target resets the goal flag, so the next CheckScore can fire onScoreGoaled
			// again for the new stage.
			mScoreGoaled = false;
			UpdateData("targetScore", value);
			UpdateData("scoreGoaled", scoreGoaled);
			UpdateData("scoreRate", scoreRate);
		}
		
		get { return mTargetScore; }
	}
	
	[DataObservable]
	public int					score {
		/**
			@desc Get current scores except predicted pendings.
			@return Current scores.
		*/
		get { return mScore; }
	}
	
	[DataObservable]
	public float				scoreRate {
		/**
			@desc Get a rate of current score over target.
			@return >1	Goal achieved.
			@return <1	Not achieved yet.
		*/
		get { return targetScore == 0 ? 1 : Mathf.Min((float)score / targetScore, 1); }
	}
	
	private int					mPredictedScore;

	[DataObservable]
	public int					finalScore {
		/**
			@desc Get predicted final score except scarce marginal bonus.
			@return Final predicted score.
		*/
		 get { return mPredictedScore; }
	}
	
	private bool				mScoreGoaled;

	[DataObservable]
	public bool					scoreGoaled {
		/**
			@desc Is current score over target score.
			@return true	Over target score.
			@return false	Less than target score.
		*/
		get { return mScoreGoaled; }
	}
	
	public EventDelegates0		onScoreGoaled			= new EventDelegates0();
	public EventDelegates1<int>	onScoreChanged			= new EventDelegates1<int>();
	
	[NonSerialized]
	public int					startScore;
	[NonSerialized]
	public int[]				typedScores				= new int[4];

	//------------------------------------------------------------
	#region Manipulation Methods

	public void AddScore (int score, PSAScoreType scoreType) {
		/**
			@desc Add score at current stage and check current score.
			@param score		Not score.
            @param scoreType	Score type.
		*/
		AddScore(score, scoreType, false);
	}

	public void AddScore (int score, PSAScoreType scoreType, bool predicted) {
		/**
			Add score at current stage
			@param score		Not score.
			@param predicted	Predicted score or real score.
		*/
		if (predicted) {
			// Predicted score only moves finalScore and the typed totals, and the goal check runs
			// only for real score. scoreType indexes a 4-slot array.
			typedScores[(int)scoreType] += score;
			mPredictedScore += score;
			UpdateData("finalScore", finalScore);
			onScoreChanged.Invoke(mPredictedScore);
		}
		else {
			mScore += score;
			UpdateData("score", mScore);
			UpdateData("scoreRate", scoreRate);
			
			// check score
			CheckScore();
		}
	}
	
	public void SetScore (int score) {
		/**
			@desc Set both scores.
			@param score	New score.
		*/
		mPredictedScore = score;
		UpdateData("finalScore", finalScore);
		onScoreChanged.Invoke(mPredictedScore);
		
		mScore = score;
		UpdateData("score", mScore);
		UpdateData("scoreRate", scoreRate);
	}

	public void CheckScore () {
		/**
			Check score and event.
			@event onScoreGoaled	when current score passed the target at first.
		*/
		if (!mScoreGoaled && mScore >= targetScore) {
			mScoreGoaled = true;
			
			UpdateData("scoreGoaled", scoreGoaled);
			
			if (onScoreGoaled != null) {
				onScoreGoaled.Invoke();
			}
		}
		else if (mScoreGoaled && mScore < targetScore) {
			mScoreGoaled = false;
			UpdateData("scoreGoaled", scoreGoaled);
		}
	}

	public void StartStage () {
		// Both scores line up at the stage start, so stageScore begins at 0.
		startScore = score;
		mPredictedScore = score;
		
		ClearTypedScores();
	}

	public void ClearTypedScores () {
		typedScores = new int[4];
	}
	#endregion
	
	//------------------------------------------------------------
	#region Archive function
	
	public void Reset () {
		startScore = 0;
		mPredictedScore = 0;
		mScore = 0;
		mScoreGoaled = false;
		
		ClearTypedScores();
		
		UpdateData();
	}
	#endregion
}

}
