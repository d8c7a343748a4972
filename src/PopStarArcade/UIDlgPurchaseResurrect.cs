/*
 * Buys a resurrect product whose id depends on the login type, using AlvaraHelper. It then sets
 * purchased unconditionally and closes the dialog.
 */
using System;
using UnityEngine;
using NorneFen;
using NorneFen.Network;
using NorneFen.UI;

namespace PopStarArcade
{
	public class UIDlgPurchaseResurrect : UIDialogBase
	{
		// States
		[NonSerialized()]
		public	bool				purchased;
		
		public void OnClickPurchase()
		{
			string productId	= null;
			if(Title.Get.login  == Title.LoginType.QQLogin || Title.Get.login == Title.LoginType.WeixinLogin)
				productId = "com.popstar2.psaitem.diamond.4";
			else if(Title.Get.login == Title.LoginType.Single)
				productId = "com.popstar2.psaitem.coin.4";
			AlvaraHelper.buyProduct(productId);
			purchased	= true;
			CloseDialog();
		}
	}
}
