// The scene builders and prefabs the start program registers: the objects each scene or prefab would hold, with the
// game's own components and the fields the editor would have set.
using System;
using NorneFen;
using NorneFen.Network;
using NorneFen.SNS;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		public static void Register()
		{
			Build.Prefab(ManagerLauncher.managerResourceName, Managers());
			EngineHost.RegisterScene("Logo", Logo);
			EngineHost.RegisterScene("Title", Title);
			EngineHost.RegisterScene("MainMenu", MainMenu);
			RegisterGame();
			RegisterOptions();
			RegisterFramework();
			RegisterItems();
			RegisterSocial();
			RegisterOnline();
		}

		//--------------------------------------
		// Prefabs

		private static GameObject Managers()
		{
			GameObject root = Build.Root(ManagerLauncher.managerResourceName);
			root.AddComponent<ManagerLauncher>();
			Build.Child<DataManager>(root, "DataManager");
			Build.Child<AppManager>(root, "AppManager").appName = "PopStarArcade";
			DataStorageManager storage = Build.Child<DataStorageManager>(root, "DataStorageManager");
			// The saved values on this machine, and the cloud save on the server at GameConfig.gameUrl.
			storage.dataStorages = new DataStorage[] { Build.Child<DataStoragePlayerPrefs>(storage.gameObject, "PlayerPrefs"), Build.Child<DataStorageNVPServer>(storage.gameObject, "NVPServer") };
			LocalizationManager localization = Build.Child<LocalizationManager>(root, "LocalizationManager");
			localization.languages = new[] { new LocalizationManager.Language { language = SystemLanguage.Chinese, textAsset = Resources.Load("Localization/Chinese") as TextAsset } };
			Build.Child<ObjectCacheManager>(root, "ObjectCacheManager");
			Build.Child<NorneFen.FX.SoundManager>(root, "SoundManager");
			Navigation navigation = Build.Child<Navigation>(root, "Navigation");
			navigation.forwardScenes.Add(new Navigation.ForwardScene { scene = "MainMenu", forwardScene = "GamePlay" });
			navigation.forwardScenes.Add(new Navigation.ForwardScene { scene = "MainGate", forwardScene = "GamePlay" });
			Build.Child<GameManager>(root, "GameManager");
			Build.Child<EventManager>(root, "EventManager");
			PSADataManager data = Build.Child<PSADataManager>(root, "PSADataManager");
			data.gameData = Build.Child<PSAGameData>(data.gameObject, "GameData");
			data.playData = Build.Child<PSAPlayData>(data.gameObject, "PlayData");
			data.saveData = Build.Child<PSASaveData>(data.gameObject, "SaveData");
			Build.Child<NorneFen.Billing.BillingManager>(root, "BillingManager");
			Items(Build.Child<PopStarArcade.ItemManager>(root, "ItemManager").gameObject);
			Build.Child<MissionManager>(root, "MissionManager");
			PopStarArcade.UIManager ui = Build.Child<PopStarArcade.UIManager>(root, "UIManager");
			foreach(DialogType type in Enum.GetValues(typeof(DialogType)))
			{
				ui.dialogPrefabs.Add(UIDialogData.New(type.ToString(), Dialog(type)));
			}
			ui.waitingDialog = ui.dialogPrefabs[(int)DialogType.Waiting].dialog as UIDlgWaiting;
			LoginManager login = Build.Child<LoginManager>(root, "LoginManager");
			login.loginErrorKey = "Message/LoginError";
			login.loginTimeoutKey = "Message/LoginTimeout";
			SNSManager sns = Build.Child<SNSManager>(root, "SNSManager");
			SNSQQ qq = Build.Child<SNSQQ>(sns.gameObject, "SNSQQ");
			qq.myInfo = qq.friendsInfo = new TextAsset();
			sns.apis = new SNSApi[] { Build.Child<SNSDummy>(sns.gameObject, "SNSDummy"), qq, Build.Child<SNSWeChat>(sns.gameObject, "SNSWeChat") };
			NetworkManager network = Build.Child<NetworkManager>(root, "NetworkManager");
			network.apis = new ClientApi[] { Build.Child<ClientDummy>(network.gameObject, "ClientDummy"), network.gameObject.AddComponent<PopStarArcade.ClientNVP>() };
			// The server's parts, at GameConfig.gameUrl: mail, notices, the clock and crash reports.
			Build.Child<NorneFen.Mail.MailManager>(root, "MailManager");
			Build.Child<NorneFen.Notice.NoticeManager>(root, "NoticeManager");
			Build.Child<TimerManager>(root, "TimerManager");
			if(GameConfig.gameUrl != "")
			{
				Build.Child<ErrorManager>(root, "ErrorManager").serverURL = GameConfig.gameUrl + "/report";
			}
			// The offer-wall manager, which the Java side's status reaches by name whatever the scene.
			Build.Child<AlvaraOffterWallManager>(root, "AlvaraOffterWallManager");
			OptionManagers(root);
			return root;
		}

		// The item templates the ItemManager finds among its children: coins, hearts, the stage items and the
		// game items of the item bar, with their starting counts and prices in coins.
		private static void Items(GameObject manager)
		{
			CoinItem coin = Item<CoinItem>(manager, "coin", 10, 0);
			coin.coinType = CoinItem.CoinType.Single;
			// The coin packs sold for money (price in yuan), as AlvaraHelper's product table knows them.
			int[] yuan = { 2, 4, 6, 10, 20, 30 }, packs = { 30, 66, 108, 195, 420, 675 };
			coin.saleData = new ItemSaleData[yuan.Length];
			for(int i = 0; i < yuan.Length; i++)
			{
				coin.saleData[i] = new ItemSaleData { itemTemplate = coin, count = packs[i], price = yuan[i], storeId = "com.popstar2.psaitem.coin." + (i + 1) };
			}
			CoinItem sns = Item<CoinItem>(manager, "coin.sns", 0, 0);
			sns.coinType = CoinItem.CoinType.SNS;
			// The one SNS coin pack the code names (UIDlgPurchaseCoin), at coin.4's price and count.
			sns.saleData = new[] { new ItemSaleData { itemTemplate = sns, count = packs[3], price = yuan[3], storeId = "com.popstar2.psaitem.diamond.4" } };
			Item<HeartItem>(manager, "heart", 5, 10);
			Item<RetryItem>(manager, "retry", 0, 20);
			Item<SaveItem>(manager, "save", 0, 20);
			Item<ResurrectItem>(manager, "resurrect", 0, 30);
			foreach(GameItemFunction function in new[] { GameItemFunction.Undo, GameItemFunction.Shuffle, GameItemFunction.Hammer, GameItemFunction.Paint })
			{
				GameItem item = Item<GameItem>(manager, function.ToString().ToLowerInvariant(), 1, 10);
				item.itemFunction = function;
				item.needCell = function == GameItemFunction.Hammer || function == GameItemFunction.Paint;
				GameItemParts(item);
			}
		}

		private static T Item<T>(GameObject manager, string guid, int initCount, int coins) where T : PopStarArcade.ItemTemplate
		{
			T item = Build.Child<T>(manager, guid);
			item.guid = guid;
			item.itemName = "Item/" + guid;
			item.initCount = initCount;
			item.coins = coins;
			item.iconName = item.shopIconName = item.shopSmallIconName = "Item_" + guid;
			item.purchaseByCoin = coins > 0;
			if(coins > 0)
			{
				item.saleData = new[] { new ItemSaleData { itemTemplate = item, count = 1, price = coins, useCoin = true } };
			}
			return item;
		}

		// The dialog prefab of a type: its UIDlg component, found by the type's name, with its widgets.
		private static UIDialogBase Dialog(DialogType type)
		{
			Type component = typeof(PopStarArcade.UIManager).Assembly.GetType("PopStarArcade.UIDlg" + type)
				?? typeof(PopStarArcade.UIManager).Assembly.GetType("PopStarAracde.UIDlg" + type)
				?? typeof(UIDialogBase).Assembly.GetType("NorneFen.UI.UIDlg" + type);
			return component != null && typeof(UIDialogBase).IsAssignableFrom(component) ? Dialog(component) : null;
		}

		private static UIDialogBase Dialog(Type component)
		{
			GameObject root = Build.Root(component.Name);
			// The collider over the screen an NGUI dialog has, so that a touch outside its buttons stops at it.
			root.AddComponent<BoxCollider>();
			UIDialogBase dialog = (UIDialogBase)Build.Widgets(root.AddComponent(component));
			Build.Prefab("Dialogs/" + component.Name, root);
			return dialog;
		}

		//--------------------------------------
		// Scenes

		private static void Logo()
		{
			GameObject root = Build.Root("Logo");
			root.AddComponent<UILogo>();
			root.SetActive(true);
		}

		private static void Title()
		{
			GameObject root = Build.Root("Title");
			PopStarArcade.Title title = root.AddComponent<PopStarArcade.Title>();
			Build.Child<AlvaraHelper>(root, "AlvaraHelper");
			title.loginStarterSingle = LoginButton(root, "LoginSingle", "Button/Play", title.PlaySingle, "Dummy", "Dummy");
			title.loginStarterQQ = LoginButton(root, "LoginQQ", "Word/QQLogin", title.PlayQQ, "SNSQQ", "NorneFen_NVP");
			title.loginStarterWeChat = LoginButton(root, "LoginWeChat", "Word/WeixinLogin", title.ConfirmPlayWeChat, "WeChat", "NorneFen_NVP");
			Build.Child<UILabel>(root, "LoginType").gameObject.AddComponent<UILoginType>();
			root.SetActive(true);
		}

		private static void MainMenu()
		{
			Menu("MainMenu", GameType.Single).SetActive(true);
		}

		// The menu's objects, the single game's menu and the SNS menu (MainGate) alike, with the game type it plays.
		static GameObject Menu(string name, GameType type)
		{
			GameObject root = Build.Root(name);
			root.AddComponent<GameTypeSelector>().gameType = type;
			Build.Child<AlvaraHelper>(root, "AlvaraHelper");
			PlayButton(root, "Play").chooseGame = true;
			PlayButton(root, "Resume").resumeGame = true;
			PlayButton(root, "Load").loadGame = true;
			Build.Button(root, "ExchangeCode", "Dialog/ExchangeCode/Title", null).gameObject.AddComponent<UIBtnExchangeCode>();
			OnlineMenu(root);
			OptionMenu(root);
			MenuItems(root);
			return root;
		}

		private static UIBtnPlayGame PlayButton(GameObject parent, string name)
		{
			UIButton button = Build.Button(parent, name, "Button/Play", null);
			UIBtnPlayGame play = button.gameObject.AddComponent<UIBtnPlayGame>();
			play.labelText = button.transform.Find("Label").GetComponent<UILocalizedLabel>();
			return play;
		}

		// A button that opens a copy of the dialog prefab, as the menu's buttons open their dialogs.
		private static void DialogButton(GameObject parent, string name, UIDialogBase dialog)
		{
			Build.Button(parent, name, "Button/" + name, () => NorneFen.Util.Generic.OpenDialog(dialog));
		}

		private static LoginStarter LoginButton(GameObject parent, string name, string key, EventDelegate.Callback onClick, string snsType, string clientType)
		{
			LoginStarter starter = Build.Button(parent, name, key, onClick).gameObject.AddComponent<LoginStarter>();
			starter.snsType = snsType;
			starter.clientType = clientType;
			starter.goForwardAfterLogin = false;
			starter.labelStatus = Build.Child<UILabel>(starter.gameObject, "Status");
			return starter;
		}
	}
}
