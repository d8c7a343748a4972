/*
 * Options dialog for sound, graphics quality, login state and in-game actions. Start copies the
 * current sound and quality settings into the toggles, shows the SNS and in-game parts as the
 * context allows, pauses a running game and subscribes to login events. OnDestroy unpauses the
 * game and unsubscribes, and Update keeps the game paused while the dialog is open. The toggle
 * handlers write settings back, and the give-up and main-menu handlers end or save the current
 * play.
 */
using System.Collections.Generic;
using UnityEngine;
using NorneFen;
using NorneFen.UI;
using NorneFen.FX;
using NorneFen.GGame;
using NorneFen.SNS;

namespace PopStarArcade
{
	public class UIDlgOption : UIDlgCommon
	{
		#region Inspector Settable

		public UIToggle toggleBGM;
		
		public UIToggle toggleFXSound;

		public UIToggle toggleQHigh;

		public UIToggle toggleQMiddle;

		public UIToggle toggleQLow;
		
		public UILabel labelBGM;
		
		public UILabel labelFXSound;
		
		public GameObject		objectSNS;

		public GameObject		objectInGame;

		#endregion
	
		#region Actions
		
		protected override void Start()
		{
			toggleBGM.value = SoundManager.instance.IsSoundOn(SoundType.BGM);
			
			toggleFXSound.value = SoundManager.instance.IsSoundOn(SoundType.FX);

			// Quality level 0 maps to high, 1 to middle and 2 to low, the same mapping the
			// OnQuality handlers write. Any other level leaves every quality toggle unchanged.
			if (PerfManager.instance.optionLevel == 0)
				toggleQHigh.value = true;
			else if (PerfManager.instance.optionLevel == 1)
				toggleQMiddle.value = true;
			else if (PerfManager.instance.optionLevel == 2)
				toggleQLow.value = true;
            
			if (objectSNS){
				objectSNS.SetActive(!SNSManager.instance.isDummy);
			}

			// When a PSALogic instance exists, the in-game controls show and a playing game is
			// paused; otherwise the in-game controls are hidden.
			if (PSALogic.instance) {
				if (objectInGame)
					objectInGame.SetActive(true);
				
				if (PSALogic.instance.status == GameLogicStatus.Playing) {
					PSALogic.instance.gameGrid.PauseGame(true);
				}
			}
			else {
				if (objectInGame)
					objectInGame.SetActive(false);
			}

            if (LoginManager.instance)
            {
				LoginManager.instance.onLoggedIn.Add(OnLoggedIn);
				LoginManager.instance.onLoggedOut.Add(OnLoggedOut);
            }
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			if (PSALogic.instance) {
				// Unpauses whenever a PSALogic instance exists.
				PSALogic.instance.gameGrid.PauseGame(false);
			}
            
            if (LoginManager.instance)
            {
				LoginManager.instance.onLoggedIn.Remove(OnLoggedIn);
				LoginManager.instance.onLoggedOut.Remove(OnLoggedOut);
            }
		}

		protected virtual void Update()
		{
			// Re-pauses the game on any frame where it is playing but not paused, so a resume
			// during the dialog is undone on the next frame.
			if (PSALogic.instance && PSALogic.instance.status == GameLogicStatus.Playing && !PSALogic.instance.gameGrid.paused) {
				PSALogic.instance.gameGrid.PauseGame(true);
			}
		}
		
		private void OnLoggedIn()
		{
		}
		
		private void OnLoggedOut()
		{
			// Logging out sends navigation back to the root screen.
			Navigation.instance.GoRoot();
		}

		public void OnClickLogOut() {
			LoginManager.instance.Logout(true);
		}
		
		public void OnClickLogIn() {
			LoginManager.instance.Login();
		}
		
		public void OnClickCS()
		{
			UIDlgNewMail dlg = UIManager.instance.OpenDialog<UIDlgNewMail>(DialogType.NewMail);
			dlg.recipient = SNSManager.instance.systemUser;
		}
		
		public void OnBGM()
		{
			SoundManager.instance.ToggleSound(SoundType.BGM, toggleBGM.value);
			
			if (labelBGM)
				labelBGM.text = LocalizationManager.instance.Get(toggleBGM.value ? "Word/On" : "Word/Off");
		}
		
		public void OnFXSound()
		{
			// The FX toggle controls the FX, Ambience and UI sound types together.
			SoundManager.instance.ToggleSound(SoundType.FX, toggleFXSound.value);
			SoundManager.instance.ToggleSound(SoundType.Ambience, toggleFXSound.value);
			SoundManager.instance.ToggleSound(SoundType.UI, toggleFXSound.value);
			
			if (labelFXSound)
				labelFXSound.text = LocalizationManager.instance.Get(toggleFXSound.value ? "Word/On" : "Word/Off");
		}
		
		public void OnQualityHigh()
		{
			// Each quality handler writes only when its own toggle is on, so the handler for a
			// toggle being switched off does nothing.
			if (toggleQHigh.value) {
				PerfManager.instance.optionLevel = 0;
			}
		}

		public void OnQualityMiddle()
		{
			if (toggleQMiddle.value) {
				PerfManager.instance.optionLevel = 1;
			}
		}

		public void OnQualityLow()
		{
			if (toggleQLow.value) {
				PerfManager.instance.optionLevel = 2;
			}
		}

		public void OnGiveup()
		{
			UIDlgCommon dlg = UIManager.instance.OpenDialog<UIDlgCommon>(DialogType.Common);
			dlg.title = string.Empty;
			dlg.text = "Dialog/Giveup/Content";
			dlg.AddLabelButton("Button/No", "Blue", true, null);
			dlg.AddLabelButton("Button/Yes", "Yellow", true, OnGiveupConfirm);
		}

		/// <summary>
		/// Saved play data is cleared, both dialogs close and the stage is ended in game data
		/// before StageLogic moves to GameResult.
		/// </summary>
		private void OnGiveupConfirm(UIDialogBase dlg, object arg) {
			PSADataManager.instance.playData.ClearData();
			dlg.CloseDialog();
			CloseDialog();
			PSADataManager.instance.gameData.EndStage();
			StageLogic.instance.EnterStatus(StageLogicStatus.GameResult);
		}

		public void OnMainMenu() {
			// Play data is saved before navigating back.
			PSADataManager.instance.playData.SaveData(false);
			Navigation.instance.GoBack(0.5f);
		}
		
		public void OnResume()
		{
			CloseDialog();
		}

		#endregion
		
	}
}
