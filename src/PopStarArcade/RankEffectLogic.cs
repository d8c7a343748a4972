/*
 * After a result, opens one boast dialog for each rank the player climbed among friends.
 * GetSelfRank sorts a clone of the friends list by the max-score key, highest first, and returns
 * the player's 1-based place. ProcessChangeInResult clamps the logged start and end ranks, then
 * opens a dialog for each rank from startRank - 1 down to endRank and waits for each to close.
 * Both change statuses lead to Wait, which never ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorneFen;
using NorneFen.Logic;
using NorneFen.SNS;
using NorneFen.Util;

namespace PopStarArcade
{
	public class RankEffectLogic : LogicStatusBase<RankEffectLogicStatus>
	{
		public static RankEffectLogic mInstance;
		public static RankEffectLogic instance
		{
			get {
				return mInstance;
			}
		}

		/// <summary>
		/// Example: friend scores 900, 500 and 100 with a self score of 600 stop the loop at i = 1,
		/// giving rank 2; a tie ranks the player ahead, and a self score of 50 gives Count + 1 = 4.
		/// </summary>
		public static int GetSelfRank(out List<SNSUser> rankUsers)
		{
			string rankKey = PSADataManager.instance.gameData.keyMaxScore;
			int selfMaxScore = PSADataManager.instance.gameData.weekMaxScore;

			rankUsers = SNSManager.instance.CloneFriendsList(false, true, false);
			rankUsers.Sort(CompareFriends);

			for (int i = 0; i < rankUsers.Count; i++)
			{
				if (selfMaxScore >= (int)rankUsers[i][rankKey].number)
					return i + 1;
			}
			return rankUsers.Count + 1;
		}

		protected static int CompareFriends(SNSUser user1, SNSUser user2)
		{
			string rankKey = PSADataManager.instance.gameData.keyMaxScore;
			int score1 = (int)user1[rankKey].number;
			int score2 = (int)user2[rankKey].number;

			// A positive result when user2 scores higher makes List.Sort put higher scores first.
			return score2 - score1;
		}
		
		public float initDelay = 1.0f;
		public float boastDelay = 0.5f;
		
		[System.NonSerialized]
		public bool testBoast = false;
		
		protected override void Awake()
		{
			base.Awake();
			
			mInstance = this;
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			mInstance = null;
		}
		
		protected override void Start()
		{
			base.Start();
			
			EnterLogic();
		}
		
		public override RankEffectLogicStatus GetNextStatus(RankEffectLogicStatus status)
		{
			if (status == RankEffectLogicStatus.ChangeInGame)
				return RankEffectLogicStatus.Wait;
			if (status == RankEffectLogicStatus.ChangeInResult)
				return RankEffectLogicStatus.Wait;
			
			return base.GetNextStatus(status);
		}
		
		protected virtual IEnumerator ProcessWait()
		{
			while (true)
				yield return null;
		}
		
		protected virtual IEnumerator ProcessChangeInGame()
		{
			while (Generic.topDialog)
				yield return null;
		}
		
		protected virtual IEnumerator ProcessChangeInResult()
		{
			yield return new WaitForSeconds(initDelay);

			List<SNSUser> rankUsers = PSADataManager.instance.gameData.gameLog.rankUsers;
			if (rankUsers == null || rankUsers.Count == 0)
				GetSelfRank(out rankUsers);

			// The start rank may be below every friend (Count + 1); the loop below reads from startRank - 1, in bounds.
			int startRank = Mathf.Clamp(PSADataManager.instance.gameData.gameLog.startRank, 1, rankUsers.Count + 1);
			int endRank = Mathf.Clamp(PSADataManager.instance.gameData.gameLog.endRank, 1, rankUsers.Count);
			
			SNSUser selfUser = SNSManager.instance.selfUser;
			
			// Forces a two-rank climb: startRank 5 gives endRank 3, while startRank 2 is raised to
			// endRank + 2.
			if (testBoast)
			{
				if (startRank - 2 >= 1)
					endRank = startRank - 2;
				else
					startRank = endRank + 2;
			}
			
			Logger.Log("RankEffectLogic.ProcessChangeInResult() : StartRank(" + startRank + ") -> EndRank(" + endRank + ")");
			
			// No dialog opens without a self user, without an upward move, or with at most one
			// friend.
			if (selfUser == null || startRank <= endRank || rankUsers.Count <= 1)
				yield break;
			
			// Example: startRank 4 and endRank 2 show rankUsers[2] at rank 3, then rankUsers[1] at
			// rank 2.
			for (int rank = startRank - 1; rank >= endRank; rank--)
			{
				UIDlgBoast dialog = UIManager.instance.OpenDialog<UIDlgBoast>(DialogType.Boast);
				dialog.selfRank = rank;
				dialog.otherRank = rank + 1;
				dialog.otherUser = rankUsers[rank - 1];

				while (dialog && !dialog.closeCalled)
					yield return null;

				// The delay only comes between dialogs, not after the last one.
				if (rank - 1 >= endRank)
					yield return new WaitForSeconds(boastDelay);
			}
		}
	}
}
