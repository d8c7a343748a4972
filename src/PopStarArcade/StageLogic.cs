using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using NorneFen;
using NorneFen.Logic;
using NorneFen.Util;
using NorneFen.UI;
using NorneFen.FX;

namespace PopStarArcade {
	//-----------------------------------------------------------------
	public class StageLogic : LogicStatusBase<StageLogicStatus> {
		
		public static StageLogic	mInstance;
		
		//-----------------------------------------------------
		[System.NonSerialized]
		private int					mStage = 1;
		public PSALogic				gameLogic;
		public bool					enabeDebut;
		public iTweenDebut[]		debutUIs = new iTweenDebut[0];
		public float				debutDelay = 1;
		public float				readyDelay = 0.5f;
		public bool					showStageResult = true;
		public bool					showGameResult = true;
		public AudioClip[]			audioGameOver = new AudioClip[0];

		[System.NonSerialized]
		public bool					isGameResult;
		private bool				mRetry;
		private int					mStartScore;

		//-----------------------------------------------------
		public static StageLogic instance {
			get { return mInstance; }
		}
		
		//-----------------------------------------------------
		[DataObservable]
		[DataSerializable("Play")]
		public int stage {
			set {
				mStage = value;
				UpdateData("stage", stage);
			}
			
			get { return mStage; }
		}
		
		//-----------------------------------------------------
		#region MonoBehaviour Events
		
		protected override void Awake () {
			base.Awake();

			// set isntance for global access
			mInstance = this;

			// debut effects
			if (enabeDebut) {
				// Debut UIs start hidden, and ProcessReady activates them after debutDelay.
				foreach (iTweenDebut debutUI in debutUIs) {
					debutUI.gameObject.SetActive(false);
				}
			}
		}
		
		protected override void OnDestroy () {
			base.OnDestroy();
			
			// set instance to null for global access
			mInstance = null;
		}

		protected override void Start () {
			base.Start();

			// register game logic
			if (gameLogic) RegisterSubLogic(StageLogicStatus.PlayGame, gameLogic);
			
			// enter logic from preload
			EnterLogic();
		}
		
		#endregion
		
		//-----------------------------------------------------
		#region Logic Status
		
		public override StageLogicStatus GetNextStatus(StageLogicStatus status) {
			// get next satus for clear or fail
			if (status == StageLogicStatus.StageResult) {
				// A cleared stage goes on to the next one, and a failed stage ends the run with
				// the game result.
				return gameLogic.gameSuccess ? StageLogicStatus.NextStage : StageLogicStatus.GameResult;
			}
			// wait for ready in new stage
			if (status == StageLogicStatus.NextStage) {
				return StageLogicStatus.Ready;
			}
			// whait input in play game
			if (status == StageLogicStatus.WaitInput) {
				// WaitInput maps to itself, so the flow stays there until something outside calls
				// EnterStatus.
				return StageLogicStatus.WaitInput;
			}
			return base.GetNextStatus(status);
		}

		protected virtual IEnumerator ProcessIntro () {
			// wait all dialogs
			while (Generic.topDialog) {
				yield return null;
			}
		}
		
		private void OnClickTest (UIDialogBase dlg, object arg) {
		}

		protected virtual IEnumerator ProcessInit () {
			// start game record
			ManagerBase<PSADataManager>.instance.gameData.StartGame();

			List<MissionData> achievements = new List<MissionData>();
			if (ManagerBase<MissionManager>.instance.StartGame(achievements)) {
				// show achievement texts
				GameFXManager.instance.AddAchievement(achievements);
			}

			// has game from menu or action signals
			if (!ManagerBase<GameManager>.instance.chooseGame) {
				if (ManagerBase<GameManager>.instance.loadGame) {
					EnterStatus(StageLogicStatus.LoadGame);
				}
				else
				if (ManagerBase<GameManager>.instance.resumeGame) {
					EnterStatus(StageLogicStatus.ResumeGame);
				}
				else {
					EnterStatus(StageLogicStatus.NewGame);
				}
			}
			else {
				bool hasPlayData = ManagerBase<PSADataManager>.instance.playData.HasSavedData();
				bool hasSaveData = ManagerBase<PSADataManager>.instance.saveData.HasSavedData();
				// With neither kind of saved data there is nothing to choose between, so the
				// dialog is skipped and play starts directly.
				if (!hasPlayData && !hasSaveData) {
					// pass choose newgame, resume, load, just to ready
					ManagerBase<GameManager>.instance.resumeGame = false;

					// A new game, counted in the stats, as the dialog's new game would start it.
					EnterStatus(StageLogicStatus.NewGame);
				}
				else {
					// show option dialog for saved data
					UIDlgActionList dialog = UIManager.instance.OpenDialog<UIDlgActionList>(DialogType.ActionList);
					dialog.showCloseButton = false;
					dialog.title = LocalizationManager.instance.Get("Dialog/Play/Title");
					dialog.AddAction(string.Empty, "Buton/NewGame", true, OnNewGame);
					if (hasPlayData) {
						dialog.AddAction(string.Empty, "Buton/ResumeGame", true, OnResumeGame);
					}
					if (hasSaveData) {
						dialog.AddAction(string.Empty, "Buton/LoadGame", true, OnLoadGame);
					}

					// The coroutine never finishes on its own; the stage only moves on when a
					// dialog action calls EnterStatus.
					while (true) { yield return null; }
				}
			}
		}

		void OnNewGame (UIDialogBase dialog, object arg) {
			EnterStatus(StageLogicStatus.NewGame);
		}

		void OnResumeGame (UIDialogBase dialog, object arg) {
			EnterStatus(StageLogicStatus.ResumeGame);
		}

		void OnLoadGame (UIDialogBase dialog, object arg) {
			EnterStatus(StageLogicStatus.LoadGame);
		}

		protected virtual void OnEnterReady () {
			// close all dialogs
			Generic.CloseAllDialogs();
			
			// get factor
			PSAFactors factors = gameLogic.gameFactors;
			
			// load stage once
			if (!mRetry) gameLogic.gameSerializer.LoadStage(stage);
			// Cleared after the check so only the one Ready entry right after a retry skips
			// reloading the stage.
			mRetry = false;
			
			// set factors
			mStartScore = factors.score;
			gameLogic.level = stage.ToString();
		}

		protected virtual IEnumerator ProcessReady () {
			// debut effects
			if (enabeDebut && debutUIs.Length > 0) {
				// wait a little
				yield return new WaitForSeconds(debutDelay);
				foreach (iTweenDebut debutUI in debutUIs) {
					debutUI.gameObject.SetActive(true);
				}
			}
			
			// wait normal delay
			yield return new WaitForSeconds(readyDelay);
		}

		protected virtual void OnEnterNextStage () {
			// clear grid
			gameLogic.gameGrid.ClearList();
			
			// advance stage
			stage++;
		}

		protected virtual IEnumerator ProcessStageResult () {
			// return if game cused
			if (!gameLogic.gameSuccess) {
				// A failed stage shows no stage result, and GetNextStatus then routes it to
				// GameResult.
				yield break;
			}
			
			// return if not show stage result
			if (!showStageResult) {
				yield break;
			}
			
			// set game progress
			isGameResult = false;
			
			// The "level" preference is set to "finish" after the first stage clear, so this event
			// is only sent once per install.
			if(string.IsNullOrEmpty(PlayerPrefs.GetString("level"))){
				string level = GameObject.FindGameObjectWithTag("levelNum").GetComponent<UILabel>().text;
				AlvaraHelper.EventCount("levelFinish", level);
				PlayerPrefs.SetString("level", "finish");
			}
			
			// open result dialog
			UIManager.instance.OpenDialog<UIDlgStageResult>(DialogType.StageResult);
			// wait until closed
			while (Generic.topDialog) {
				yield return null;
			}
		}

		protected virtual IEnumerator ProcessWaitRetry () {
			// pause game
			ManagerBase<PSADataManager>.instance.gameData.EndGame(true);

			// open resurrect dialog
			UIDlgResurrection resultDialog = UIManager.instance.OpenDialog<UIDlgResurrection>(DialogType.Resurrection);
			
			// wait until dialog closed
			while (Generic.topDialog) {
				yield return null;
			}
		}
		
		public UIDialogBase OpenRetryDialog (bool resurrect) {
			Logger.Log("StageLogic.OpenRetryDialog()");
			
			// set resurrect
			isGameResult = resurrect;
			
			// open use item dialog for retry
			UIDlgUseItem dlgUseItem = UIManager.instance.OpenDialog<UIDlgUseItem>(DialogType.UseItem);
			// A resurrect uses the resurrect item, while a normal retry uses the retry item.
			dlgUseItem.itemInstance2 = resurrect ? ItemManager.instance.resurrectItem.itemInstance : ItemManager.instance.retryItem.itemInstance;
			dlgUseItem.text = "Dialog/Retry/Content";
			dlgUseItem.onCancelItem.Add(OnCancelRetryItem);
			dlgUseItem.onUseItem = OnUseRetryItem;
			
			// return using item
			return dlgUseItem;
		}
		
		public void OnCancelRetryItem (UIDlgUseItem dialog) {
		}

		public bool OnUseRetryItem (UIDlgUseItem dialog) {
			// revert score
			gameLogic.gameFactors.SetScore(mStartScore);
			
			// retry this stage
			mRetry = true;
			// wait for next stage
			EnterStatus(StageLogicStatus.Ready);
			return true;
		}

		//----------------------------------------------------------
		public UIDialogBase OpenSaveDialog () {
			// open use item dialog for retry
			UIDlgUseItem dlgUseItem = UIManager.instance.OpenDialog<UIDlgUseItem>(DialogType.UseItem);
			dlgUseItem.itemInstance2 = ItemManager.instance.saveItem.itemInstance;
			dlgUseItem.text = "Dialog/Save/Content";
			dlgUseItem.onCancelItem.Add(OnCancelSaveItem);
			dlgUseItem.onUseItem = OnUseSaveItem;
			
			// return using item
			return dlgUseItem;
		}
		
		void OnCancelSaveItem (UIDlgUseItem dialog) {
			
		}

		bool OnUseSaveItem (UIDlgUseItem dialog) {
			string level = GameObject.FindGameObjectWithTag("levelNum").GetComponent<UILabel>().text;
			AlvaraHelper.EventCount("fufeicundang");
			ManagerBase<PSADataManager>.instance.saveData.SaveData();
			
			return true;
		}

		protected virtual void OnEnterNewGame () {
			// flags
			ManagerBase<GameManager>.instance.resumeGame = false;
			ManagerBase<GameManager>.instance.loadGame = false;
			
			// start with stage 1
			stage = 1;
			
			// referesh factors
			PSALogic.instance.gameFactors.Reset();
			// start new play record
			ManagerBase<PSADataManager>.instance.gameData.NewGame();
			
			// ready next stage
			EnterStatus(StageLogicStatus.Ready);
		}

		protected virtual void OnEnterResumeGame () {
			// no resume data
			if (!ManagerBase<PSADataManager>.instance.playData.HasSavedData()) {
				// Falls back to a fresh game when there is no play data, even if resume was
				// requested.
				EnterStatus(StageLogicStatus.NewGame);
			}
			else {
				ManagerBase<PSADataManager>.instance.playData.LoadData(false);
				
				ManagerBase<GameManager>.instance.resumeGame = true;
				ManagerBase<GameManager>.instance.loadGame = false;
				
				EnterStatus(StageLogicStatus.Ready);
			}
		}

		protected virtual void OnEnterLoadGame () {
			// check saved data
			if (!ManagerBase<PSADataManager>.instance.saveData.HasSavedData()) {
				EnterStatus(StageLogicStatus.NewGame);
			}
			else {
				ManagerBase<PSADataManager>.instance.saveData.LoadData();
				
				ManagerBase<GameManager>.instance.resumeGame = false;
				ManagerBase<GameManager>.instance.loadGame = true;
				
				// start next stage
				EnterStatus(StageLogicStatus.NextStage);
			}
		}

		protected virtual IEnumerator ProcessGameResult () {
			// end game record
			ManagerBase<PSADataManager>.instance.gameData.EndGame(false);

			// play game over sound
			foreach (AudioClip clip in audioGameOver) {
				ManagerBase<SoundManager>.instance.PlaySound(clip);
			}

			List<MissionData> achievements = new List<MissionData>();
			if (ManagerBase<MissionManager>.instance.EndGame(achievements)) {
				// show achievement texts
				GameFXManager.instance.AddAchievement(achievements);
			}

			yield return new WaitForSeconds(1);
			if (WapsManagerUnity.isActive) {
				WapsManagerPlugin.popShowAction();
			}
			
			// show game result dialog
			if (showGameResult) {
				// open result dialog
				UIManager.instance.OpenDialog<UIDlgGameResult>(DialogType.GameResult);
				// wait until dialog closed
				while (Generic.topDialog) { yield return null; }
				
				// close effect point overlay
				if (RankEffectLogic.instance) {
					// wait for close
					RankEffectLogic.instance.EnterStatus(RankEffectLogicStatus.ChangeInResult);
					// Blocks until the rank effect leaves ChangeInResult, so navigation only
					// happens after the overlay has closed.
					while (RankEffectLogic.instance.status == RankEffectLogicStatus.ChangeInResult) { yield return null; }
				}
			}
			
			// goto top menu
			ManagerBase<Navigation>.instance.GoBack();
		}
		#endregion
	}

}
