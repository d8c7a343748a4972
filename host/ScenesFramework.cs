// The framework's own jobs that no game scene starts, one small scene each (`--scene NAME`), holding the framework's
// own component for the job with the fields the editor would have set; a few buttons call the component's methods
// as a test panel's onClick would.
using System;
using NorneFen;
using NorneFen.GDK;
using NorneFen.GGame;
using NorneFen.Logic;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		// The folder the file browser lists first (the --folder option).
		public static string fileFolder = ".";

		static void RegisterFramework()
		{
			EngineHost.RegisterScene("UIGridTest", GridTestScene);
			EngineHost.RegisterScene("UIDlgFile", FileBrowserScene);
			EngineHost.RegisterScene("GDK", GdkScene);
			EngineHost.RegisterScene("LogicTester", LogicTesterScene);
			EngineHost.RegisterScene("GameSerializer", SerializerScene);
			EngineHost.RegisterScene("DemoScript", DemoScene);
		}

		// A UI root at NGUI's scale (a screen pixel a unit below it) with a camera that scrolls vertically.
		static UIDraggableCamera2 ScrollRoot(GameObject root)
		{
			root.AddComponent<UIRoot>();
			root.transform.localScale = Vector3.one * (2f / Screen.height);
			UIDraggableCamera2 camera = Build.Child<Camera>(root, "Camera").gameObject.AddComponent<UIDraggableCamera2>();
			camera.scrollType = UIDraggableCamera2.ScrollType.Vertical;
			return camera;
		}

		// A grid of one column of items, as wide as the screen, under the root's camera.
		static T ListGrid<T>(GameObject root, UIGridItem item) where T : UIGrid
		{
			T grid = Build.Child<T>(root, "Grid");
			grid.itemTemplate = item;
			grid.itemCamera = root.GetComponentInChildren<Camera>(true);
			grid.pivot = UIWidget.Pivot.Top;
			grid.itemSize = new Vector2(Screen.width, 200f);
			return grid;
		}

		// A label showing a member of the container, read again every tenth of a second.
		static void DataLabel(GameObject parent, string name, DataContainer container, string dataName)
		{
			Label(parent, name, container, dataName).GetComponent<UIDisplayData>().updateTime = 0.1f;
		}

		// The test grid: 100 items that scroll by drags on the background; an item dropped onto another swaps with
		// it. The debug clock, frame counter and performance timer (in a development build) beside it.
		private static void GridTestScene()
		{
			GameObject root = Build.Root("UIGridTest");
			UIDraggableCamera2 camera = ScrollRoot(root);
			UIDragCamera2 background = Build.Child<UIDragCamera2>(root, "Background");
			background.gameObject.AddComponent<BoxCollider>();
			background.draggableCamera = camera;
			UIGridTest grid = ListGrid<UIGridTest>(root, Build.Child<UIGridTestItem>(root, "Item"));
			grid.itemTemplate.gameObject.AddComponent<BoxCollider>();
			grid.itemDraggable = true;
			grid.dropReplacable = true;
			Build.Child<UILabel>(root, "Clock").gameObject.AddComponent<UIClock>().displayFormat = "HH:mm:ss";
			Build.Child<UILabel>(root, "FPS").gameObject.AddComponent<UIFramesPerSecond>().showReleaseBuild = true;
			root.AddComponent<UIPerfTimer>();
			root.SetActive(true);
		}

		// The file dialog, opened on the folder given on the command line: a row a folder (the parent first) or file;
		// a folder's click opens it, a file's click selects it.
		private static void FileBrowserScene()
		{
			GameObject root = Build.Root("UIDlgFile");
			ScrollRoot(root);
			UIFileItem item = Build.Child<UIFileItem>(root, "File");
			item.gameObject.AddComponent<BoxCollider>();
			item.labelFile = new[] { Build.Child<UILabel>(item.gameObject, "Name") };
			UISprite selection = Build.Child<UISprite>(item.gameObject, "Selection");
			selection.spriteName = "Selected";
			item.objectSelection = selection.gameObject;
			item.textureFile = Build.Child<UITexture>(item.gameObject, "Preview");
			UIDlgFile dialog = Build.Widgets(root.AddComponent<UIDlgFile>());
			dialog.buttonClose.closeDialog = true;
			dialog.fileList = ListGrid<UIFileList>(root, item);
			dialog.fileList.labelPath = Build.Child<UILabel>(root, "Path");
			root.SetActive(true);
			dialog.path = fileFolder;
		}

		// The GDK's test classes: points summed from the linked stats (Training linked or not by its buttons), a sword
		// whose options the equipment adds to the points, and the test action set.
		private static void GdkScene()
		{
			GameObject root = Build.Root("GDK");
			TestPointContainer points = Build.Child<TestPointContainer>(root, "Points");
			TestStatContainer stats = TestStats(root, "Stats", 5f, 3f, 2f);
			points.affectors.Add(stats);
			stats.affectees.Add(points);
			TestStatContainer training = TestStats(root, "Training", 2f, 1f, 1f);
			Build.Button(root, "Link", null, () => training.AffectsTo(points));
			Build.Button(root, "Unlink", null, () => training.UnAffectsTo(points));
			foreach(string max in new[] { "maxHp", "maxMp", "maxAp", "maxAc" })
			{
				DataLabel(points.gameObject, max, points, max);
			}
			TestItemEquipments equipments = Build.Child<TestItemEquipments>(root, "Equipments");
			equipments.optionContainer = points;
			NorneFen.GDK.ItemInstance sword = Build.Child<NorneFen.GDK.ItemInstance>(root, "Sword");
			TestOptionContainer options = Build.Child<TestOptionContainer>(sword.gameObject, "Options");
			options.damage = 4f;
			options.defense = 1f;
			sword.optionContainer = options;
			Build.Button(root, "Equip", null, () => { NorneFen.GDK.ItemInstance old; equipments.EquipItem(TestEquipSlot.RightHand, sword, out old); });
			Build.Button(root, "Unequip", null, () => equipments.UnequipItem(TestEquipSlot.RightHand));
			TestActionDefaultSet actions = Build.Child<TestActionDefaultSet>(root, "Actions");
			actions.values = new ActionBase[] { actions.gameObject.AddComponent<TestActionMove>(), actions.gameObject.AddComponent<TestActionAttack>() };
			UILabel state = Build.Child<UILabel>(actions.gameObject, "State");
			ActionInstanceBase run = null;
			Action show = () => state.text = "executing " + run.executing + ", stop requested " + run.requestStop + ", stopping " + run.stopping;
			Build.Button(root, "Attack", null, () => { run = actions.values[(int)TestActionDefault.Attack].Execute(null, null, null); show(); });
			Build.Button(root, "Stop", null, () => { if(run != null) { run.action.Stop(run); show(); } });
			root.SetActive(true);
		}

		static TestStatContainer TestStats(GameObject root, string name, float str, float dex, float intel)
		{
			TestStatContainer stats = Build.Child<TestStatContainer>(root, name);
			stats.str = str;
			stats.dex = dex;
			stats.intel = intel;
			return stats;
		}

		// The game scene's running logics (the stage logic with the game logic under its PlayGame status), drawn by
		// the logic visualiser, which is switched on; the tester enters the status typed into Status.
		private static void LogicTesterScene()
		{
			GamePlay();
			GameObject root = Build.Root("LogicTester");
			LogicVisualizer visualizer = root.AddComponent<LogicVisualizer>();
			visualizer.rootLogic = StageLogic.instance;
			LogicTester tester = root.AddComponent<LogicTester>();
			tester.logic = StageLogic.instance;
			UIInput status = Build.Child<UIInput>(root, "Status");
			Build.Button(root, "EnterStatus", null, () => { tester.status = status.value; tester.EnterStatus(); });
			root.SetActive(true);
			visualizer.enabled = true;
		}

		// A GameSerializer on two GDK items whose counts the stage files under Resources/Stages set; a button a stage
		// file it finds, and the save game's buttons.
		private static void SerializerScene()
		{
			GameObject root = Build.Root("GameSerializer");
			GameSerializer serializer = root.AddComponent<GameSerializer>();
			foreach(string name in new[] { "Potion", "Ether" })
			{
				NorneFen.GDK.ItemInstance item = Build.Child<NorneFen.GDK.ItemInstance>(root, name);
				DataLabel(item.gameObject, "Count", item, "itemCount");
				serializer.componentsToSerialize.Add(item);
			}
			foreach(string stage in serializer.GetAllStages())
			{
				Build.Button(root, "Stage " + stage, null, () => serializer.LoadStage(stage));
			}
			UILabel hasSave = Build.Child<UILabel>(root, "HasSaveGame");
			Build.Button(root, "SaveGame", null, serializer.SaveGame);
			Build.Button(root, "LoadGame", null, serializer.LoadGame);
			Build.Button(root, "ClearSaveGame", null, serializer.ClearSaveGame);
			Build.Button(root, "HasSave", null, () => hasSave.text = GameSerializer.HasSaveGame().ToString());
			root.SetActive(true);
		}

		// DemoScript's offer-wall panel with the four walls' components beside it.
		private static void DemoScene()
		{
			GameObject root = Build.Root("DemoScript");
			root.AddComponent<DianRuManagerUnity>();
			root.AddComponent<DMOfferWallManagerUnity>();
			root.AddComponent<LimeiManagerUnity>();
			root.AddComponent<YouMiManagerUnity>();
			root.AddComponent<DemoScript>();
			root.SetActive(true);
		}
	}
}
