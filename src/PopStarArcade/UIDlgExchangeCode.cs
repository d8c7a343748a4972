/*
 * Exchange-code dialog. Awake stores the instance in a static field and picks the title by whether
 * SNS is a dummy. The purchase button passes the type to the native plugin command "openCDKey".
 * The two Add methods credit a number of coins either to the single-player coin item or to the SNS
 * coin item.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using NorneFen;
using NorneFen.SNS;
using NorneFen.UI;

namespace PopStarArcade
{
	public class UIDlgExchangeCode : UIDialogBase
	{
		[NonSerialized]
		public string exchangeCode;
		public UILabel inputCode;
		public UILabel labelTitle;
		public int type = 0/* 单机*/;

		public static UIDlgExchangeCode cdKey;

		protected override void Awake()
		{
			// Each newly woken dialog replaces the static reference, so callers reach the newest
			// instance.
			cdKey = this;

			if(labelTitle)
			{
				if(SNSManager.instance.isDummy)
					labelTitle.text = LocalizationManager.instance.Get("Dialog/ExchangeCode/Title");
				else
					labelTitle.text = LocalizationManager.instance.Get("Dialog/ExchangeCode/TitleSNS");
			}
		}

		public void OnClickPurchase()
		{
			Logger.Log("XXXXXX");

			Logger.Log("type is :" + type);

			//提交
			AlvaraHelper.AndroidPlugin("openCDKey", type);
		}

		/// <summary>
		/// 兑换成功之后增加单机金币
		/// </summary>
		/// <param name="coins"></param>
		public void AddExchangeCoin(int coins)
		{
			ItemTemplate item = ItemManager.instance.singleCoinItem.itemTemplate;
			// The amount is added to the single-player coin item; AddExchangeDiamond adds to the
			// SNS coin item instead.
			ItemManager.instance.AddItem(item, coins);
		}

		/// <summary>
		/// 兑换成功之后增加联网金币
		/// </summary>
		/// <param name="coins"></param>
		public void AddExchangeDiamond(int coins)
		{
			ItemTemplate item = ItemManager.instance.snsCoinItem.itemTemplate;
			ItemManager.instance.AddItem(item, coins);
		}
	}
}
