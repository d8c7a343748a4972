/*
 * Purchase button inside a dialog that shows either a cash or a coin price layout, along with an
 * item count, a price and a comment. Each setter writes straight to the optional labels and
 * objects. useCoin is write-only and also sets the coin sprite from the coin item's small shop
 * icon.
 */
using UnityEngine;
using NorneFen;
using NorneFen.UI;

namespace PopStarArcade
{
	public class UIDlgPurchaseButton : UIDialogButton
	{
		#region Inspector Settable

		public GameObject byCash;

		public GameObject byCoin;

		public UILabel[] labelPrice = new UILabel[0];

		public UISprite spriteItem;

		public UISprite spriteCoin;

		public UILabel labelCount;

		public UILabel labelComment;

		#endregion

		#region Properties

		public bool useCoin {
			set {
				if (byCash)
					byCash.SetActive(!value);

				if (byCoin)
					byCoin.SetActive(value);

				if (spriteCoin)
					spriteCoin.spriteName = ItemManager.instance.coinItem.itemTemplate.shopSmallIconName;
			}
		}

		private int mCount;

		public int count {
			get { return mCount; }
			set {
				mCount = value;

				if (labelCount)
					labelCount.text = value.ToString();
			}
		}

		public string price {
			// Reads use the first price label; writes go to every label.
			get { return labelPrice.Length > 0 ? labelPrice[0].text : string.Empty; }
			set {
				foreach (UILabel label in labelPrice)
					label.text = value;
			}
		}

		public string comment {
			get { return labelComment ? labelComment.text : string.Empty; }
			set {
				if (labelComment)
					labelComment.text = value;
			}
		}

		#endregion
	}
}
