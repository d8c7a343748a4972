// The options, achievements and statistics parts of the prefabs and scenes: the sound, quality and mission managers'
// settings (the achievement table comes from Resources/Achievements), the option dialog, the menu's statistics and
// achievement dialogs and its quality-dependent background stars, and in the game scene the option button, the
// tutorial of stage 1, the effects, the achievement alert, the sounds and the admin tool.
using NorneFen;
using NorneFen.FX;
using NorneFen.GGame;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		// The menu's statistics and achievement dialogs.
		static void RegisterOptions()
		{
			Statistics();
			Achievements();
		}

		//--------------------------------------
		// Prefabs

		// What the Managers prefab holds for these jobs: the quality manager, the music of each scene, the achievement
		// table and the option dialog's toggles and buttons.
		private static void OptionManagers(GameObject root)
		{
			Build.Child<PerfManager>(root, "PerfManager");
			root.GetComponentInChildren<SoundManager>(true).levelBGMs = new[] { BGM("Title"), BGM("MainMenu"), BGM("MainGate") };
			Newtonsoft.Json.JsonConvert.PopulateObject(((TextAsset)Resources.Load("Achievements")).text, root.GetComponentInChildren<MissionManager>(true));
			Option((UIDlgOption)root.GetComponentInChildren<PopStarArcade.UIManager>(true).dialogPrefabs[(int)DialogType.Option].dialog);
		}

		private static LevelBGM BGM(string level)
		{
			return new LevelBGM { levelName = level, audioClip = Clip("BGM_" + level, 120f) };
		}

		// A sound of that length (no samples: the engine stand-in plays nothing).
		private static AudioClip Clip(string name, float seconds)
		{
			return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
		}

		private static void Option(UIDlgOption option)
		{
			Heading(option, "Dialog/Option/Title");
			option.button.gameObject.SetActive(false);
			Toggle(option, option.toggleBGM, "Dialog/Option/BGM", 0, "OnBGM");
			Toggle(option, option.toggleFXSound, "Dialog/Option/Sound", 0, "OnFXSound");
			Toggle(option, option.toggleQHigh, "Dialog/Option/High", 1, "OnQualityHigh");
			Toggle(option, option.toggleQMiddle, "Dialog/Option/Middle", 1, "OnQualityMiddle");
			Toggle(option, option.toggleQLow, "Dialog/Option/Low", 1, "OnQualityLow");
			Button(option.objectSNS, "LogOut", "Button/LogOut", option, "OnClickLogOut");
			Button(option.objectSNS, "CS", "Button/CS", option, "OnClickCS");
			Button(option.objectInGame, "GiveUp", "Button/GiveUp", option, "OnGiveup");
			Button(option.objectInGame, "Menu", "Button/MainMenu", option, "OnMainMenu");
			Button(option.objectInGame, "Resume", "Button/Resume", option, "OnResume");
		}

		// A toggle with its caption, in a group of one choice unless group is 0, calling the dialog's handler on a change.
		private static void Toggle(UIDlgOption option, UIToggle toggle, string key, int group, string handler)
		{
			toggle.gameObject.AddComponent<BoxCollider>();
			toggle.group = group;
			toggle.onChange.Add(new EventDelegate(option, handler));
			Build.Label(toggle.gameObject, "Label", key);
		}

		// A button of a prefab, which calls the method of the target (as a serialized delegate, so copies call theirs).
		private static UIButton Button(GameObject parent, string name, string key, MonoBehaviour target, string method)
		{
			UIButton button = Build.Button(parent, name, key, null);
			button.onClick.Add(new EventDelegate(target, method));
			return button;
		}

		// The dialog's title and its close button.
		private static void Heading(UIDialogBase dialog, string key)
		{
			UIDlgCommon common = dialog as UIDlgCommon;
			if(common)
			{
				common.labelTitle.gameObject.AddComponent<UILocalizedLabel>().key = key;
			}
			else
			{
				Build.Label(dialog.gameObject, "Title", key);
			}
			dialog.buttonClose.closeDialog = true;
			Build.Label(dialog.buttonClose.gameObject, "Label", "Button/Close");
		}

		//--------------------------------------
		// The menu

		// The menu's option, statistics and achievement buttons, and its background stars, whose sparkle and glow show
		// at high quality only and at high or middle quality.
		private static void OptionMenu(GameObject root)
		{
			DialogButton(root, "Option", DialogPrefab<UIDlgOption>());
			DialogButton(root, "Statistics", DialogPrefab<UIDlgStatistics>());
			DialogButton(root, "Achievements", ((GameObject)Resources.Load("Dialogs/UIDlgAchievements")).GetComponent<UIDialogBase>());
			ParticleSystem stars = Build.Child<ParticleSystem>(root, "Stars");
			PerfParticleSystem perf = stars.gameObject.AddComponent<PerfParticleSystem>();
			foreach(string name in new[] { "Sparkle", "Glow" })
			{
				ParticleSystem particles = Build.Child<ParticleSystem>(stars.gameObject, name);
				particles.loop = stars.loop = true;
				perf.options.Add(new PerfParticleSystem.Option { particleSystem = particles, maxLevel = perf.options.Count });
			}
		}

		// The statistics dialog: each figure's label with its caption.
		private static void Statistics()
		{
			UIDlgStatistics statistics = (UIDlgStatistics)Dialog(typeof(UIDlgStatistics));
			foreach(UILabel label in statistics.GetComponentsInChildren<UILabel>(true))
			{
				if(label.transform.parent == statistics.transform)
				{
					Build.Label(label.gameObject, "Caption", "Dialog/Statistics/" + label.name);
				}
			}
			Heading(statistics, "Dialog/Statistics/Title");
		}

		// The achievements dialog: the list, an achievement row (its name opens and closes its levels) and the row of a
		// level, whose medal shows once reached and whose button claims the reward.
		private static void Achievements()
		{
			GameObject root = Build.Root("UIDlgAchievements");
			root.AddComponent<BoxCollider>();
			UIDialogBase dialog = Build.Widgets(root.AddComponent<UIDialogBase>());
			Heading(dialog, "Dialog/Achievements/Title");
			UIAchievements list = root.AddComponent<UIAchievements>();
			list.achievement = Build.Child<UIAchievement>(root, "Achievement");
			UIAchievement row = list.achievement;
			row.gameObject.AddComponent<BoxCollider>();
			row.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(row, "ToggleOpen"));
			row.objectReceivable = Build.Child(row.gameObject, "Receivable");
			row.labelReceivable = Build.Child<UILabel>(row.objectReceivable, "Count");
			row.achievementLevel = Build.Child<UIAchievementLevel>(row.gameObject, "Level");
			Build.Widgets(row);
			UIAchievementLevel level = row.achievementLevel;
			level.receive = Button(level.gameObject, "Receive", "Button/Receive", level, "OnReceiveReward").gameObject;
			level.received = new[] { Build.Label(level.gameObject, "Received", "Achievement/Received").gameObject };
			level.justAccomplished = new[] { Build.Label(level.gameObject, "New", "Achievement/New").gameObject };
			level.coinTween = Build.Child<PopStarArcade.UICloneTween>(level.gameObject, "Coin");
			Build.Widgets(level);
			level.accomplished = new[] { level.spriteLevelOn.gameObject };
			level.unaccomplished = new[] { level.spriteLevelOff.gameObject };
			level.receivable = new GameObject[0];
			Build.Prefab("Dialogs/UIDlgAchievements", root);
		}

		//--------------------------------------
		// The game scene

		// The game scene's parts for these jobs, built with the rest of the scene before it wakes.
		private static void InPlay(GameObject game)
		{
			PSALogic logic = game.GetComponentInChildren<PSALogic>(true);
			Build.Button(game, "Option", "Button/Option", logic.OnOpenOption);
			game.transform.Find("Mission").gameObject.tag = "Mission";
			Tutorial(logic);
			GameFXManager fx = game.GetComponentInChildren<GameFXManager>(true);
			// The marks of a mission done, the target reached and a stage won stay until the game stops them.
			fx.missionClearFX.particleSystem = Effect(fx, "MissionClear", true);
			fx.stageClearFX.particleSystem = Effect(fx, "StageClear", true);
			fx.allClearFX.particleSystem = Effect(fx, "AllClear", false);
			fx.stageSuccessFX.particleSystem = Effect(fx, "StageSuccess", true);
			fx.achievementAlert = Build.Widgets(Build.Child<UIAchievementAlert>(fx.fxPanelTopmost.gameObject, "AchievementAlert"));
			fx.achievementAlert.gameObject.AddComponent<iTweenDebut>().showTime = 3f;
			fx.achievementAlert.gameObject.SetActive(false);
			// The sounds: the music of the stages and the effects' sounds.
			logic.bgmClips = new[] { Clip("BGM_Game1", 120f), Clip("BGM_Game2", 120f) };
			logic.audioSelect = Clip("Select", 1.5f);
			logic.audioNoSelect = Clip("NoSelect", 1.5f);
			logic.audioStage = Clip("Stage", 1f);
			logic.audioMission = Clip("Mission", 1f);
			fx.audioBonus = Clip("Bonus", 1.5f);
			fx.stageClearFX.audioClip = Clip("StageClear", 1f);
			fx.allClearFX.audioClip = Clip("AllClear", 1f);
			fx.missionClearFX.audioClip = Clip("MissionClear", 1f);
			Admin(game);
		}

		// An effect of the scene: particles that play for a while (or until stopped) when the game starts them.
		private static ParticleSystem Effect(GameFXManager fx, string name, bool loop)
		{
			ParticleSystem particles = Build.Child<ParticleSystem>(fx.gameObject, name);
			particles.playOnAwake = false;
			particles.loop = loop;
			particles.duration = 2f;
			return particles;
		}

		// The tutorial: its dialog (a backdrop over the board with the text, the cells it lifts into its panels, and a
		// prompt while it waits for a touch), the tap catcher put over a lifted cell and the finger guide beside it.
		private static void Tutorial(PSALogic logic)
		{
			PSATutorialLogic tutorial = Build.Child<PSATutorialLogic>(logic.transform.parent.gameObject, "TutorialLogic");
			tutorial.gameLogic = logic;
			// The game goes on under the tutorial: the cells it shows pop as in play.
			tutorial.pauseGame = false;
			GameObject root = Build.Root("UITutorialDialog");
			UITutorialDialog dialog = root.AddComponent<UITutorialDialog>();
			root.AddComponent<BoxCollider>();
			dialog.boardPanel = Build.Child<UIPanel>(root, "BoardPanel");
			dialog.cellPanel = Build.Child<UIPanel>(root, "CellPanel");
			dialog.labelTexts = new[] { Build.Child<UILabel>(root, "Text") };
			dialog.touchGuide = Build.Label(root, "Touch", "Tutorial/Touch").gameObject;
			// The panel drawn above the board into which the tutorial lifts the mission and the selected cells, with the
			// mission tip's icon (hidden until the tutorial shows it); the tutorial finds both by tag.
			UIPanel prompt = Build.Child<UIPanel>(root, "Prompt");
			prompt.gameObject.tag = "Prompt";
			UISprite icon = Sprite(prompt.gameObject, "TipIcon", "Tutorial_Tip");
			icon.gameObject.tag = "TipIcon";
			icon.enabled = false;
			tutorial.tutorialDialog = Build.Prefab("Tutorial/Dialog", root).GetComponent<UITutorialDialog>();
			root = Build.Root("Tap");
			root.AddComponent<BoxCollider>();
			tutorial.tutorialInputProxy = Build.Prefab("Tutorial/Tap", root).AddComponent<TutorialInputProxy>();
			root = Build.Root("Finger");
			root.AddComponent<UISprite>().spriteName = "Tutorial_Finger";
			tutorial.touchObject = Build.Prefab("Tutorial/Finger", root);
		}

		// The admin tool behind its button: a coin count and a stage to set (an empty or non-numeric field sets nothing),
		// the selected stars made letters, the weathers swapped and the rank's climb played.
		private static void Admin(GameObject game)
		{
			GameObject panel = Build.Child(game, "AdminTool");
			AdminTool admin = panel.AddComponent<AdminTool>();
			admin.rank = game.GetComponentInChildren<RankInGame>(true);
			panel.SetActive(false);
			Build.Button(game, "Admin", "Button/Admin", () => panel.SetActive(!panel.activeSelf));
			UIInput coins = Build.Child<UIInput>(panel, "CoinCount");
			Build.Button(panel, "SetCoins", "Admin/Coins", () => { if(int.TryParse(coins.value, out int count)) admin.coin = count; });
			UIInput stage = Build.Child<UIInput>(panel, "StageNumber");
			Build.Button(panel, "SetStage", "Admin/Stage", () => { if(int.TryParse(stage.value, out int number)) admin.ChangeStage(number); });
			Build.Button(panel, "ToLetter", "Admin/Letter", admin.SelectedToLetter);
			Build.Button(panel, "Weather", "Admin/Weather", admin.ChangeWeather);
			Build.Button(panel, "Rank", "Admin/Rank", admin.ChangeRank);
		}
	}
}
