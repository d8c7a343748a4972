/*
 * Base row for ranking lists. It fills in the score taken from the owning grid, a stage label and
 * a rank medal sprite. It also toggles the self, app-friend and non-app-friend objects. Subclasses
 * extend RefreshItem and RefreshRank.
 */
using UnityEngine;
using NorneFen;
using NorneFen.SNS;

namespace PopStarArcade
{
	/// <summary>
	/// SNS friend list.
	/// </summary>
	public class RankItemBase : UISNSFriendListItem
	{
		public UILabel labelScore;
		public UILabel[] labelStage = new UILabel[0];
		public UISprite spriteRank;
		public string[] rankSprite = new string[0];
		public GameObject objectSelf;
		public GameObject objectAppFriend;
		public GameObject objectNoAppFriend;

		protected override void InitItem()
		{
			base.InitItem();
			// The row is filled as soon as it is set up.
			RefreshItem();
		}

		public override void OnReplaced(int row, int col)
		{
			base.OnReplaced(row, col);

			// Moving a row to a new cell changes its index, so the medal is recomputed.
			RefreshRank();
		}

		public virtual void RefreshRank()
		{
			if(!spriteRank) return;

			// Only the first rankSprite.Length positions get a medal; with three sprites, indexes
			// 0 to 2 show one and the rest hide it.
			if(index < rankSprite.Length)
			{
				spriteRank.gameObject.SetActive(true);
				spriteRank.spriteName = rankSprite[index];
			}
			else
			{
				spriteRank.gameObject.SetActive(false);
			}
		}

		public virtual void RefreshItem()
		{
			if(labelScore)
			{
				// The grid must be a RankBase, which supplies the value shown for this friend.
				labelScore.text = (mGrid as RankBase).GetFriendValue(friend).ToString("N0");
			}

			foreach(var label in labelStage)
			{
				if(label)
				{
					label.text = LocalizationManager.instance.Get("Word/Stage")+":"+
						friend[ManagerBase<PSADataManager>.instance.gameData.keyMaxStage].number.ToString("N0");
				}
			}

			// Each object is switched only when its state differs from the friend's flags.
			if(objectSelf && (objectSelf.activeSelf != friend.selfUser))
				objectSelf.SetActive(friend.selfUser);
			if(objectAppFriend && (objectAppFriend.activeSelf != friend.appFriend))
				objectAppFriend.SetActive(friend.appFriend);
			if(objectNoAppFriend && (objectNoAppFriend.activeSelf == friend.appFriend))
				objectNoAppFriend.SetActive(!friend.appFriend);

			RefreshRank();
		}
	}
}
