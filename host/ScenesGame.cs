// The game scene the menu's play button leads to: the stage flow, the board and its effects, the item bar and the
// in-game rank, with the fields the scene and its prefabs would have set; the stage table comes from
// Resources/StageSettings.
using System;
using System.Collections.Generic;
using NorneFen;
using NorneFen.GGame;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		// The layer of the weather's particles and of the finger, the one layer their collision module collides with (a
		// user layer above those the dialogs take from 8).
		const int weatherLayer = 31;

		static void RegisterGame()
		{
			EngineHost.RegisterScene("GamePlay", GamePlay);
			UIDlgStageResult stageResult = DialogPrefab<UIDlgStageResult>();
			stageResult.labelButton = Button(stageResult.gameObject, "Next", "Skip", stageResult, "Skip").GetComponentInChildren<UILocalizedLabel>();
			foreach(GameObject stamp in new[] { stageResult.restPerfect, stageResult.missionSuccess, stageResult.missionFailure })
			{
				stamp.AddComponent<iTweenDebut>();
			}
			stageResult.bestCellType = CellType(stageResult, "bestCellType");
			stageResult.weatherCellType = CellType(stageResult, "weatherCellType");
			stageResult.missionCellType = CellType(stageResult, "missionCellType");
			UIDlgGameResult gameResult = DialogPrefab<UIDlgGameResult>();
			Button(gameResult.objectResult, "Close", "Button/Close", gameResult, "OnClickClose");
			Button(gameResult.objectResult, "Retry", "Button/Retry", gameResult, "OnClickRetry");
		}

		// A dialog prefab the Managers prefab registered, for the parts its type needs beyond its widget fields.
		static T DialogPrefab<T>() where T : UIDialogBase
		{
			return ((GameObject)Resources.Load("Dialogs/" + typeof(T).Name)).GetComponent<T>();
		}

		private static UICellType CellType(Component parent, string name)
		{
			return Build.Child<UISprite>(parent.gameObject, name).gameObject.AddComponent<UICellType>();
		}

		//--------------------------------------
		// Scenes

		private static void GamePlay()
		{
			GameObject root = Build.Root("GamePlay");
			root.AddComponent<UIRoot>();
			Build.Child<AlvaraHelper>(root, "AlvaraHelper");
			Camera camera = Build.Child<Camera>(root, "Camera");
			GameObject board = Build.Child(root, "Board");
			PSALogic logic = board.AddComponent<PSALogic>();
			StageLogic stage = board.AddComponent<StageLogic>();
			stage.gameLogic = logic;
			logic.gameFactors = board.AddComponent<PSAFactors>();
			logic.gameSerializer = board.AddComponent<PSASerializer>();
			logic.gameSerializer.stageSettings = StageSettings();
			((GameLogic)logic).gameGrid = Grid(board, logic, camera);
			logic.cellIntroSetting.fxRatio = 0f;
			logic.audioStageFailed = new AudioClip[0];
			PSABackground background = Build.Child<PSABackground>(root, "Background");
			background.gameObject.AddComponent<BoxCollider>();
			// The finger shown while the background is held, which the weather's particles hit.
			background.colliderFinger = Build.Child<BoxCollider>(background.gameObject, "Finger").transform;
			background.colliderFinger.gameObject.layer = weatherLayer;
			logic.objectScore = Label(root, "Score", logic.gameFactors, "finalScore").gameObject;
			Label(root, "Target", logic.gameFactors, "targetScore");
			Label(root, "Stage", stage, "stage").gameObject.tag = "levelNum";
			logic.labelSelection = Build.Child<UILabel>(root, "Selection");
			logic.labelSelection.gameObject.AddComponent<iTweenDebut>();
			logic.objectBonus = Build.Child(root, "Bonus");
			logic.labelBonus = Build.Child<UILabel>(logic.objectBonus, "Label");
			GameObject letters = Build.Child(root, "Letters");
			logic.spriteLettersOpened = Array.ConvertAll(logic.letters.ToCharArray(), letter => Sprite(letters, letter.ToString(), "Letter_" + letter));
			logic.missionItem = Build.Widgets(Build.Child<UIMissionItem>(root, "Mission"));
			logic.levelInfoDialog = Build.Child<UIDlgLevelInfo>(root, "LevelInfo");
			Label(logic.levelInfoDialog.gameObject, "Stage", stage, "stage");
			Label(logic.levelInfoDialog.gameObject, "Target", logic.gameFactors, "targetScore");
			logic.levelInfoDialog.gameObject.SetActive(false);
			Effects(root, logic, letters.transform);
			Inventory(root, camera);
			Rank(root, camera);
			InPlay(root);
			root.SetActive(true);
		}

		// The stage table: a line a stage from stage 1, its target score and number of star colours. The list is
		// indexed by stage, so its first entry stands for no stage.
		private static List<StageSetting> StageSettings()
		{
			List<StageSetting> settings = new List<StageSetting> { new StageSetting() };
			foreach(string line in ((TextAsset)Resources.Load("StageSettings")).text.Split('\n'))
			{
				string[] values = line.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
				if(values.Length == 2 && char.IsDigit(values[0][0]))
				{
					settings.Add(new StageSetting { targetScore = int.Parse(values[0]), maxStarTypes = int.Parse(values[1]) });
				}
			}
			return settings;
		}

		// A cell's star sprite (the tutorial finds it by this name), its selection mark and its count.
		private static void CellParts(PSACell cell)
		{
			cell.cellSprite = Build.Child<UISprite>(cell.gameObject, "Sprite (Cell)");
			cell.selectionSprite = Build.Child<UISprite>(cell.gameObject, "Selection");
			cell.labelCount = Build.Child<UILabel>(cell.gameObject, "Count");
		}

		// The board: a 10x10 grid of PSACell copies named after their cells, the cell manager with a placeholder sprite
		// for each status, type and colour of cell, and the letter and weather marks it puts on cells.
		private static PSAGrid Grid(GameObject board, PSALogic logic, Camera camera)
		{
			// The cells sit under "Cells", where the tutorial puts back those it lifted, tagged as it finds them.
			PSACell cell = Build.Child<PSACell>(Build.Child(board, "Cells"), "Cell");
			cell.gameObject.SetActive(false);
			cell.gameObject.AddComponent<BoxCollider>();
			CellParts(cell);
			cell.gameObject.tag = "gamecell";
			cell.selectionSprite.gameObject.tag = "Selection";
			PSAGrid grid = board.AddComponent<PSAGrid>();
			((GameGridBase<GameCellStatus, GameCellType>)grid).gameLogic = logic;
			grid.itemTemplate = cell;
			grid.itemCamera = camera;
			grid.noClipping = true;
			grid.pivot = UIWidget.Pivot.Center;
			grid.itemSize = new Vector2(64f, 64f);
			grid.initCellType = GameCellType.Star;
			grid.cellSettings = new PSACellInfo.Settings();
			PSACellManager cells = board.AddComponent<PSACellManager>();
			grid.gameCellManager = cells;
			foreach(GameCellStatus status in new[] { GameCellStatus.Normal, GameCellStatus.Pop, GameCellStatus.Bonus })
			{
				foreach(GameCellType type in new[] { GameCellType.Star, GameCellType.Weather, GameCellType.Letter })
				{
					GameCellManagerBase<GameCellStatus, GameCellType>.CellData data = cells.NewCellData();
					data.cellStatus = status;
					data.cellType = type;
					data.typeDefalult = true;
					data.cellSprite = status + "_" + type;
					cells.cellData.Add(data);
					// A sprite for each star colour (its name ends in the colour), which the tutorial compares.
					for(int colour = 1; colour <= 5; colour++)
					{
						GameCellManagerBase<GameCellStatus, GameCellType>.CellData typed = cells.NewCellData();
						typed.cellStatus = status;
						typed.cellType = type;
						typed.subType = colour;
						typed.cellSprite = data.cellSprite + "_" + colour;
						cells.cellData.Add(typed);
					}
				}
			}
			GameObject marks = Build.Child(board, "Marks");
			marks.SetActive(false);
			cells.letters = Array.ConvertAll(logic.letters.ToCharArray(), letter =>
			{
				PSALetter mark = Build.Child<PSALetter>(marks, "Letter");
				mark.spriteLetter = Sprite(mark.gameObject, "Sprite", "Letter_" + letter);
				mark.gameObject.tag = "Letter";
				return mark;
			});
			cells.weathers = new[] { Build.Child<PSAWeather>(marks, "Rain"), Build.Child<PSAWeather>(marks, "Snow") };
			return grid;
		}

		// The effects manager with what its code reads: the panels, the floating scores that add the points they show,
		// the weathers with their score gauge, and the letter coin's flight.
		private static void Effects(GameObject root, PSALogic logic, Transform letters)
		{
			GameFXManager fx = Build.Child<GameFXManager>(root, "FX");
			fx.fxPanelTopmost = Build.Child<UIPanel>(fx.gameObject, "Topmost");
			fx.fxPanelCell = Build.Child<UIPanel>(fx.gameObject, "CellEffects");
			fx.fxPanelBG = Build.Child<UIPanel>(fx.gameObject, "Back");
			logic.popScoreFX = Score(fx.gameObject, "PopScore", PSAScoreType.Pop);
			fx.missionScoreFX = Score(fx.gameObject, "MissionScore", PSAScoreType.Mission);
			fx.weatherScoreFX = Score(fx.gameObject, "WeatherScore", PSAScoreType.Weather);
			fx.weatherFXs = new[] { Weather(fx, WeatherEffect.Rain), Weather(fx, WeatherEffect.Snow) };
			fx.weatherScoreObject = Build.Child(fx.gameObject, "Weather");
			fx.spriteWeather = Build.Child<UISprite>(fx.weatherScoreObject, "Icon");
			fx.labelWeather = Build.Child<UILabel>(fx.weatherScoreObject, "Score");
			fx.weatherGauge = Build.Child<UIGauge>(fx.weatherScoreObject, "Gauge");
			fx.weatherGauge.sprite = fx.weatherGauge.gameObject.AddComponent<UISprite>();
			fx.weatherGauge.label = Build.Child<UILabel>(fx.weatherGauge.gameObject, "Seconds");
			fx.weatherGauge.maxValue = logic.weatherTimeRange.y;
			fx.weatherGauge.deltaPerSecond = -1f;
			fx.weatherGauge.labelCeilToInt = true;
			fx.flyTo = Build.Child<UIFlyTo>(fx.gameObject, "CoinFlight");
			fx.flyTo.gameObject.SetActive(false);
			fx.flyTo.sprite = fx.flyTo.gameObject.AddComponent<UISprite>();
			fx.flyTo.source = letters;
			fx.flyTo.target = fx.transform;
		}

		// A weather's particles, whose hits on the finger score (PSAParticleCollision).
		private static WeatherFX Weather(GameFXManager fx, WeatherEffect weather)
		{
			ParticleSystem particles = Effect(fx, weather.ToString(), true);
			particles.gameObject.layer = weatherLayer;
			return new WeatherFX { weather = weather, particleSystem = particles, collision = particles.gameObject.AddComponent<PSAParticleCollision>() };
		}

		// A floating score: a label that flies off its cell and adds its points to the score when it lands.
		private static GameCellScore Score(GameObject parent, string name, PSAScoreType type)
		{
			GameObject go = Build.Child(parent, name);
			go.SetActive(false);
			GameCellScore score = go.AddComponent<GameCellScore>();
			score.labelScore = go.AddComponent<UILabel>();
			score.scoreType = type;
			return score;
		}

		// The item bar: a slot with its count for each game item, "Item(0,n)" in the item manager's order (undo first);
		// a slot's click makes its item pending, and Confirm uses it (Cancel gives it up).
		private static void Inventory(GameObject root, Camera camera)
		{
			UIStorageItem slot = Build.Child<UIStorageItem>(root, "Item");
			slot.gameObject.SetActive(false);
			slot.gameObject.AddComponent<BoxCollider>();
			Label(slot.gameObject, "Count", slot, "itemInstance.itemCount");
			UIItemInventory inventory = Build.Child<UIItemInventory>(root, "Items");
			inventory.gameObject.AddComponent<iTweenDebut>();
			inventory.itemTemplate = slot;
			inventory.itemCamera = camera;
			inventory.noClipping = true;
			inventory.itemSize = new Vector2(100f, 100f);
			inventory.useItemObjects = new[] { Build.Label(root, "UseItem", "Dialog/UseItem/Title").gameObject };
			inventory.useItemConfirm = Build.Child(root, "UseItemConfirm");
			Build.Button(inventory.useItemConfirm, "Confirm", "Button/OK", () => inventory.ConfirmUseItem(true));
			Build.Button(inventory.useItemConfirm, "Cancel", "Button/Cancel", inventory.CancelUseItem);
			root.GetComponentInChildren<GameFXManager>(true).inventory = inventory;
		}

		// The friends' rank beside the board, shown while online, as its toggler on the login state would.
		private static void Rank(GameObject root, Camera camera)
		{
			DataToggler online = Build.Child<DataToggler>(root, "Rank");
			online.dataContainer = LoginManager.instance;
			online.dataName = "isOnline";
			online.targetValue = "True";
			online.defaultShow = false;
			RankItemInGame item = Build.Child<RankItemInGame>(online.gameObject, "RankItem");
			item.gameObject.SetActive(false);
			RankInGame rank = Build.Child<RankInGame>(online.gameObject, "RankInGame");
			rank.gameObject.SetActive(false);
			rank.itemTemplate = Build.Widgets(item);
			rank.itemCamera = camera;
			rank.panel = rank.gameObject.AddComponent<UIPanel>();
			rank.includeSelfUser = true;
			rank.sortDescend = true;
			rank.sortDataName = "maxScore";
			DataLabel(item.gameObject, "Name", item, "friend.name");
			// The boasts over the friends passed, once the game's result closes.
			Build.Child<RankEffectLogic>(root, "RankEffectLogic");
		}

		private static UISprite Sprite(GameObject parent, string name, string spriteName)
		{
			UISprite sprite = Build.Child<UISprite>(parent, name);
			sprite.spriteName = spriteName;
			return sprite;
		}

		// A label that shows a value of the container, as the scene's data displays do.
		private static UILabel Label(GameObject parent, string name, DataContainer container, string dataName)
		{
			UIDisplayData display = Build.Child<UIDisplayData>(parent, name);
			display.labelData = display.gameObject.AddComponent<UILabel>();
			display.dataContainer = container;
			display.dataName = dataName;
			return display.labelData;
		}
	}
}
