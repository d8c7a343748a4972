/*
 * Animates the player's own row to a target rank by swapping it with a neighbour one position at a
 * time in a coroutine. While a pass runs, ChangeRank only updates the target. Each pass ends by
 * starting another if the target moved, or else calls OnPostChangeRank. Update keeps the camera on
 * the own row meanwhile.
 */
using NorneFen;
using NorneFen.SNS;
using NorneFen.UI;
using System.Collections;
using UnityEngine;

namespace PopStarArcade
{
	public class RankBase : UISNSFriendList
	{
		private int mTargetRank;
		private bool mIsChanging;

		public AnimationCurve moveDelayCurve = new AnimationCurve();
		public float rankingDelay = 1f;

		protected virtual void OnRankUp()
		{
		}

		protected virtual void OnPostChangeRank()
		{
		}

		protected override void Update()
		{
			base.Update();

			if (mIsChanging && selfItem)
			{
				MoveToPosition(selfItem.transform.localPosition, true, -1f);
			}
		}

		protected void ChangeRank(int targetRank)
		{
			ChangeRank(targetRank, false);
		}

		protected void ChangeRank(int targetRank, bool stepByStep)
		{
			mTargetRank = targetRank;
			if (!mIsChanging)
				StartCoroutine(ProcessChangeRank(rankingDelay, stepByStep));
		}

		protected IEnumerator ProcessChangeRank(float delay, bool stepByStep)
		{
			mIsChanging = true;
			ignoreInput = true;

			// index is 0-based while ranks are 1-based, so index 4 is rank 5. The loops convert
			// back to positions with rank - 1.
			int prevRank = selfItem.index + 1;
			int newRank = mTargetRank;

			MoveToItem(selfItem.row, selfItem.column, true);
			float rankDiff = Mathf.Abs(prevRank - newRank);

			yield return new WaitForSeconds(delay);

			if (prevRank < newRank)
			{
				// Moving from rank 2 to rank 5 swaps positions 1-2, 2-3 and 3-4, three places in
				// all. A missing item ends the walk early.
				for (int i = prevRank - 1; i < newRank - 1; i++)
				{
					var item1 = GetItemData(i);
					if (item1 == null)
						break;

					var item2 = GetItemData(i + 1);
					if (item2 == null)
						break;

					ReplaceItems(item1, item2, false);
					item1.gridItem.UpdateData();
					item2.gridItem.UpdateData();

					if (stepByStep)
					{
						while (item1.gridItem.isMoving)
							yield return null;
					}
					else
					{
						// The wait samples the curve at 1 - ((newRank - 2 - i) / rankDiff). For
						// rank 2 to 5, with rankDiff 3, the steps sample 1/3, 2/3 and 1.
						yield return new WaitForSeconds(moveDelayCurve.Evaluate(1f - (((newRank - 2) - i) / rankDiff)));
					}
				}
			}
			else
			{
				for (int i = prevRank - 1; i > newRank - 1; i--)
				{
					var item1 = GetItemData(i);
					if (item1 == null)
						break;

					var item2 = GetItemData(i - 1);
					if (item2 == null)
						break;

					if (!item1.gridItem || !item2.gridItem)
						break;

					OnRankUp();
					ReplaceItems(item1, item2, false);
					item1.gridItem.UpdateData();
					item2.gridItem.UpdateData();

					if (stepByStep)
					{
						while (item1.gridItem.isMoving)
							yield return null;
					}
					else
					{
						yield return new WaitForSeconds(moveDelayCurve.Evaluate(1f - (((newRank - 2) - i) / rankDiff)));
					}
				}
			}

			if (!stepByStep)
			{
				while (selfItem && selfItem.isMoving)
					yield return null;
			}

			ignoreInput = false;
			mIsChanging = false;

			// If the target changed during the pass, a new pass starts with no delay from the
			// row's current place.
			if (mTargetRank != newRank)
				StartCoroutine(ProcessChangeRank(0, stepByStep));
			else
				OnPostChangeRank();
		}

	}
}
