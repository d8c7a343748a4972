/*
 * Button that, on click, calls the Android plugin with "openCDKey" and its type; the most recently
 * awakened instance is stored in static cdKey, and AddExchangeCoin adds the given count to the
 * coin item.
 */
namespace PopStarArcade
{
	using UnityEngine;
	using NorneFen;
	using NorneFen.UI;
	using NorneFen.Network;

	public class UIBtnExchangeCode : MonoBehaviour
	{
		protected virtual void Awake()
		{
			cdKey = this;
		}

		public int type = 0;

		public static UIBtnExchangeCode cdKey = null;

		public void OnClick()
		{
			Logger.Log("XXXXXX");
			Logger.Log("type is :"+type);
			AlvaraHelper.AndroidPlugin("openCDKey",type);
		}


		public void AddExchangeCoin(int coins)
		{
			ItemTemplate coin = (ItemTemplate)ItemManager.instance.coinItem.itemTemplate;
			ItemManager.instance.AddItem(coin, coins);
		}

	}
}
