/*
 * In-game ranking panel that moves the player's row up as the score rises. On each score change it
 * counts the friends above who no longer score higher and starts a step-by-step rank change. The
 * panel brightens to activeAlpha while moving and eases back to normalAlpha afterwards.
 */
using System;
using NorneFen;
using NorneFen.SNS;
using UnityEngine;

namespace PopStarArcade
{
	public class RankInGame : RankBase
	{
		public UIPanel panel;
		private bool mIsActivating;
		private float mDeactiveTime;

		[Range(0, 1)]
		public float normalAlpha = 0.5f;
		[Range(0, 1)]
		public float activeAlpha = 1f;

		public float activeSpeed = 5f;
		public AnimationCurve deactiveCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		public float deactiveDuration = 5f;

		public Vector3 punchTargetAmount = new Vector3(0.2f, 0.2f, 0f);
		public float punchTargetTime = 0.3f;

        public GameFX rankFX = new GameFX();

		protected override void Start()
		{
			base.Start();
			PSALogic.instance.gameFactors.onScoreChanged.Add(OnScoreChanged);
		}

		public override double GetFriendValue(SNSUser friend)
		{
			if (PSALogic.instance && friend.selfUser)
			{
				// While a logic instance exists, the player's own value is the running game's
				// final score.
				return PSALogic.instance.gameFactors.finalScore;
			}

			return base.GetFriendValue(friend);
		}

		protected override void OnInitFriendList()
		{
			base.OnInitFriendList();

			MoveToItem(selfItem.row, selfItem.column, true);

			foreach (RankItemInGame item in mVisibleItems)
			{
				item.RefreshRank();
			}
		}

		protected override void Update()
		{
			base.Update();

			if (mIsActivating)
			{
				if (panel.alpha < activeAlpha)
 					panel.alpha = Mathf.Min(activeAlpha, panel.alpha + (activeSpeed * Time.deltaTime));
			}
			else if (panel.alpha > normalAlpha)
			{
				mDeactiveTime += Time.deltaTime;
				// The fade follows deactiveCurve over deactiveDuration seconds from activeAlpha
				// toward normalAlpha. mDeactiveTime restarts at zero after each rank change.
				panel.alpha = Mathf.Lerp(activeAlpha, normalAlpha, deactiveCurve.Evaluate(mDeactiveTime / deactiveDuration));
			}
		}

		protected override void OnPostChangeRank()
		{
			base.OnPostChangeRank();
			mIsActivating = false;
			mDeactiveTime = 0f;
		}

		protected override void OnRankUp()
		{
			base.OnRankUp();
			rankFX.parent = selfItem.transform;
			rankFX.Play(this);
		}

		private void OnScoreChanged(int score)
		{
			(selfItem as RankItemInGame).RefreshItem();

			int newRank = 0;

			// Walks upward and stops at the first friend with a higher value. At index 5, with
			// indexes 4 and 3 not above the score and index 2 above it, newRank ends at 4. A
			// result of 0 means no move.
			for (int i = selfItem.index - 1; i >= 0; i--)
			{
				if (GetFriendValue(friendList[i]) > score)
					break;

				newRank = i + 1;
			}

			if (newRank > 0)
			{
				iTween.PunchScale(panel.gameObject, punchTargetAmount, punchTargetTime);
				PlayChangeRank(newRank);
			}
		}

		public void PlayChangeRank(int newRank)
		{
			mIsActivating = true;
			ChangeRank(newRank, true);
		}
	}
}
