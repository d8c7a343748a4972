// The item side of the scenes: the menu's coin and heart counts, its shops and the offer-wall free coins, and the
// parts the item dialogs' prefabs hold beyond their widget fields.
using NorneFen;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void RegisterItems()
		{
			UIDlgPurchaseItem shop = DialogPrefab<UIDlgPurchaseItem>();
			// AlvaraHelper locks the shop's input while a payment runs.
			shop.gameObject.AddComponent<UICamera>();
			shop.buttonClose.closeDialog = true;
			UIDlgPurchaseButton purchase = Build.Button(shop.gameObject, "Purchase", null, null).gameObject.AddComponent<UIDlgPurchaseButton>();
			purchase.dialog = shop;
			purchase.labelPrice = new[] { Build.Child<UILabel>(purchase.gameObject, "Price") };
			purchase.byCoin = Build.Child(purchase.gameObject, "ByCoin");
			purchase.spriteCoin = Build.Child<UISprite>(purchase.byCoin, "Coin");
			shop.purchaseButton = Build.Widgets(purchase);
			UIDlgPurchaseCoin coins = DialogPrefab<UIDlgPurchaseCoin>();
			coins.buttonClose.closeDialog = true;
			Button(coins.gameObject, "Purchase", "Button/Purchase", coins, "OnClickPurchase");
			DialogPrefab<UIDlgUseItem>().buttonClose.closeDialog = true;
			// A cleared stage's result offers the save and retry items.
			UIDlgStageResult result = DialogPrefab<UIDlgStageResult>();
			Button(result.gameObject, "Save", "Button/Save", result, "Save");
			Button(result.gameObject, "Retry", "Button/Retry", result, "Retry");
			UIDlgResurrection resurrection = DialogPrefab<UIDlgResurrection>();
			resurrection.buttonClose.GetComponent<UIButton>().onClick.Add(new EventDelegate(resurrection, "OnClickClose"));
			Button(resurrection.gameObject, "Resurrect", "Button/Resurrect", resurrection, "OnClickRetry");
			UIDlgExitGame exit = DialogPrefab<UIDlgExitGame>();
			exit.buttonOK.label.gameObject.AddComponent<UILocalizedLabel>().key = "Button/OK";
			exit.buttonCancel.label.gameObject.AddComponent<UILocalizedLabel>().key = "Button/Cancel";
		}

		// What a game item's prefab holds: a cell item's cursor on the board, and paint's colour picker.
		static void GameItemParts(GameItem item)
		{
			if(item.needCell)
			{
				item.cursor = Build.Child<PSACellCursor>(item.gameObject, "Cursor");
				item.cursor.gameObject.SetActive(false);
				CellParts(item.cursor);
			}
			if(item.itemFunction == GameItemFunction.Paint)
			{
				item.painterDialog = (UIDlgSelectPainter)Dialog(typeof(UIDlgSelectPainter));
				for(int star = 1; star <= 5; star++)
				{
					Button(item.painterDialog.gameObject, "Star" + star, null, item.painterDialog, "OnStar" + star);
				}
				Button(item.painterDialog.gameObject, "Cancel", "Button/Cancel", item.painterDialog, "OnCanceled");
			}
		}

		// The menu's item objects: the counts, the shops, and the free coins of the offer walls.
		static void MenuItems(GameObject root)
		{
			Label(root, "Coins", PopStarArcade.ItemManager.instance, "coinItem.itemInstance.itemCount");
			Label(root, "Hearts", PopStarArcade.ItemManager.instance, "heartItem.itemInstance.itemCount");
			Label(root, "Retries", PopStarArcade.ItemManager.instance, "retryItem.itemInstance.itemCount");
			Label(root, "Saves", PopStarArcade.ItemManager.instance, "saveItem.itemInstance.itemCount");
			Label(root, "Resurrects", PopStarArcade.ItemManager.instance, "resurrectItem.itemInstance.itemCount");
			Build.Button(root, "CoinShop", "Button/CoinShop", () => PopStarArcade.ItemManager.instance.OpenPurchaseItem(PopStarArcade.ItemManager.instance.coinItem.itemInstance));
			Build.Button(root, "HeartShop", "Button/HeartShop", () => PopStarArcade.ItemManager.instance.OpenPurchaseItem(PopStarArcade.ItemManager.instance.heartItem.itemInstance));
			Build.Button(root, "BuyCoins", "Button/BuyCoins", () => PopStarArcade.UIManager.instance.OpenDialog(DialogType.PurchaseCoin));
			AlvaraFreeCoin free = Build.Child<AlvaraFreeCoin>(root, "OfferWalls");
			free.freeButton = Build.Button(free.gameObject, "FreeCoins", "Button/FreeCoins", null).gameObject;
			free.freeButton.AddComponent<ControlOffterWall>();
			GetCion get = Build.Button(root, "GetCoins", "Button/GetCoins", null).gameObject.AddComponent<GetCion>();
			get.offerwallCionNum = Build.Child<UILabel>(get.gameObject, "Count");
		}
	}
}
