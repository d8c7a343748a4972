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
			storage.dataStorages = new DataStorage[] { Build.Child<DataStoragePlayerPrefs>(storage.gameObject, "PlayerPrefs") };
			LocalizationManager localization = Build.Child<LocalizationManager>(root, "LocalizationManager");
			localization.languages = new[] { new LocalizationManager.Language { language = SystemLanguage.Chinese, textAsset = Resources.Load("Localization/Chinese") as TextAsset } };
			Build.Child<ObjectCacheManager>(root, "ObjectCacheManager");
			Build.Child<NorneFen.FX.SoundManager>(root, "SoundManager");
			Build.Child<Navigation>(root, "Navigation");
			PopStarArcade.UIManager ui = Build.Child<PopStarArcade.UIManager>(root, "UIManager");
			foreach(DialogType type in Enum.GetValues(typeof(DialogType)))
			{
				ui.dialogPrefabs.Add(UIDialogData.New(type.ToString(), Dialog(type)));
			}
			ui.waitingDialog = ui.dialogPrefabs[(int)DialogType.Waiting].dialog as UIDlgWaiting;
			Build.Child<LoginManager>(root, "LoginManager");
			SNSManager sns = Build.Child<SNSManager>(root, "SNSManager");
			sns.apis = new SNSApi[] { Build.Child<SNSDummy>(sns.gameObject, "SNSDummy") };
			NetworkManager network = Build.Child<NetworkManager>(root, "NetworkManager");
			network.apis = new ClientApi[] { Build.Child<ClientDummy>(network.gameObject, "ClientDummy") };
			return root;
		}

		// The dialog prefab of a type: its UIDlg component, found by the type's name, with its widgets.
		private static UIDialogBase Dialog(DialogType type)
		{
			Type component = typeof(PopStarArcade.UIManager).Assembly.GetType("PopStarArcade.UIDlg" + type)
				?? typeof(UIDialogBase).Assembly.GetType("NorneFen.UI.UIDlg" + type);
			if(component == null || !typeof(UIDialogBase).IsAssignableFrom(component))
			{
				return null;
			}
			GameObject root = Build.Root("Dlg" + type);
			UIDialogBase dialog = (UIDialogBase)Build.Widgets(root.AddComponent(component));
			Build.Prefab("Dialogs/" + type, root);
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
			title.loginStarterQQ = LoginButton(root, "LoginQQ", "Word/QQLogin", title.PlayQQ, "SNSQQ", "Dummy");
			title.loginStarterWeChat = LoginButton(root, "LoginWeChat", "Word/WeixinLogin", title.ConfirmPlayWeChat, "WeChat", "Dummy");
			Build.Child<UILabel>(root, "LoginType").gameObject.AddComponent<UILoginType>();
			root.SetActive(true);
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
