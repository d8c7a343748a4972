/*
 * Coin purchase dialog that shows the coin icon and, on purchase, requests a store product chosen
 * by SNS type.
 */
using System;
using UnityEngine;
using NorneFen;
using NorneFen.SNS;
using NorneFen.UI;

namespace PopStarArcade
{
	public class UIDlgPurchaseCoin : UIDialogBase
	{
		#region Inspector Settable

		public UISprite spriteCoin;

		#endregion

		[NonSerialized]
		public bool purchased;

		protected override void Start() {
            base.Start();

			spriteCoin.spriteName = ItemManager.instance.coinItem.itemTemplate.iconName;
		}

		public void OnClickPurchase() {
			string id = null;
			// The "SNSQQ" and "WeChat" SNS types use one product id; every other type uses the
			// other.
			if (SNSManager.instance.snsType == "SNSQQ" || SNSManager.instance.snsType == "WeChat") {
				id = "com.popstar2.psaitem.diamond.4";
			}
			else {
				id = "com.popstar2.psaitem.coin.4";
			}
			
			AlvaraHelper.buyProduct(id);
			
			// purchased is set right after the buy request is issued and before the dialog closes.
			purchased = true;
			CloseDialog();
		}
	}
}
