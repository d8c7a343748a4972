/*
 * Play, resume or load button. After login it sets the label key and enables the button from the
 * saved play or save data. A click runs ProcessClick, which may first ask to overwrite existing
 * play data and may open the heart purchase dialog, then starts PlayGame, which sets the
 * GameManager flags, spends a heart with the fly-to animation unless resuming or heartless, closes
 * dialogToClose and enters the stage intro or navigates forward. mNoHeart is shared between these
 * coroutines and the dialog callbacks, and mIsPlaying is true while PlayGame runs.
 */
namespace PopStarArcade
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using NorneFen;
	using NorneFen.UI;
	using NorneFen.Util;

	public class UIBtnPlayGame : MonoBehaviour
	{
		public bool resumeGame;
		public bool loadGame;
		public bool chooseGame;
		/// <summary>
		/// The game mode to start.
		/// </summary>
		public GameMode gameMode = GameMode.Normal;

		/// <summary>
		/// Automatically set play button to resume mode.
		/// </summary>
		public bool autoResume = true;

		/// <summary>
		/// The delay for play.
		/// </summary>
		public float delayPlay = 0.5f;

		/// <summary>
		/// The delay for play effects.
		/// </summary>
		public float delayFX = 1.0f;


		public UIFlyTo flyTo;


		public ParticleSystem playFX;


		public float delayHeart;


		/// <summary>
		/// The text label for play button.
		/// </summary>
		public UILocalizedLabel labelText;

		/// <summary>
		/// The dialog control.
		/// </summary>
		public UIDialogBase dialogToClose;


		private UIButton mButton;
		private bool mIsPlaying;
		private bool mConfirmOverwrite;
		private bool mNoHeart;


		private void Awake()
		{
			ManagerLauncher.CheckLoaded();
			
			mButton = GetComponent<UIButton>();
		}

		private void Start()
		{
			if (LoginManager.instance.isLoggedIn)
			{
				OnLoggedIn();
			}
			// Applied now if already logged in, and again on each later login through the
			// callback.
			LoginManager.instance.onLoggedIn.Add(this.OnLoggedIn);
		}

		private void OnLoggedIn()
		{
			if (mButton == null)
			{
				// Prefab instance might be destroyed.
				return;
			}

			// With autoResume, a resume button that has no saved play data turns into a plain play
			// button: its label becomes "Button/Play" and the resume enable check is skipped.
			if (resumeGame && autoResume && PSADataManager.instance.playData.HasSavedData() == false)
			{
				resumeGame = false;
			}

			if (labelText)
			{
				if (resumeGame)
				{
					labelText.key = "Button/Resume";
				}
				else if (loadGame)
				{
					labelText.key = "Button/Load";
				}
				else
				{
					labelText.key = "Button/Play";
				}
			}

			// Resume and load buttons are enabled only when their matching saved data exists.
			if (resumeGame)
			{
				Generic.EnableButton(mButton.gameObject, PSADataManager.instance.playData.HasSavedData());
			}
			else if (loadGame)
			{
				Generic.EnableButton(mButton.gameObject, PSADataManager.instance.saveData.HasSavedData());
			}
		}

		private void OnClick()
		{
			if (WapsManagerUnity.isActive)
			{
				WapsManagerPlugin.popShowAction();
			}

			if (mIsPlaying)
			{
				return;
			}
			// A load click with no saved data does nothing.
			if (loadGame && PSADataManager.instance.saveData.HasSavedData() == false)
			{
				return;
			}
			
			StartCoroutine(this.ProcessClick());
		}

		private IEnumerator ProcessClick()
		{
			// Playing offline sets mNoHeart, so PlayGame later takes the no-heart path and no
			// heart is deducted.
			mNoHeart = !LoginManager.instance.isOnline;
			mConfirmOverwrite = false;

			if( loadGame && PSADataManager.instance.playData.HasSavedData() == true) 
			{
				UIDlgCommon dialog = OpenOverwriteDialog();
				// Waits until every dialog has closed; the OK callback sets mConfirmOverwrite
				// before this check.
				while (Generic.topDialog != null)
				{
					yield return null;
				}
				if (mConfirmOverwrite == false)
				{
				   mIsPlaying = false;	
				   yield break;
				}
			}

			if (!resumeGame && ItemManager.instance.heartItem.itemCount <= 0)
			{
				OpenMakeHeartDialog();
				while (Generic.topDialog != null)
				{
					yield return null;
				}
				// After the heart dialog closes, play continues only if mNoHeart became true,
				// either from being offline or from OnUseItem.
				if (!mNoHeart)
				{
					mIsPlaying = false;
					yield break;
				}
			}

			StartCoroutine(this.PlayGame());
		}

		private UIDlgCommon OpenOverwriteDialog()
		{
			UIDlgCommon dialog = UIManager.instance.OpenDialog<UIDlgCommon>(DialogType.Common);
			dialog.title = "Dialog/Overwrite/Title";
			dialog.text = "Dialog/Overwrite/Content";

			dialog.AddLabelButton("Button/Cancel", "Blue", true, null);
			dialog.AddLabelButton("Button/OK", "Yellow", true, this.OnOverwriteItem);


			return dialog;

		}
		private void OnOverwriteItem(UIDialogBase dlg, object arg)
		{
			mConfirmOverwrite = true;
		}

		private IEnumerator PlayGame()
		{
			
			mIsPlaying = true;

			// Normal leaves the GameManager's current mode as it is.
			if (gameMode != GameMode.Normal)
			{
				GameManager.instance.gameMode = gameMode;
			}
			
			GameManager.instance.resumeGame = resumeGame;
			GameManager.instance.loadGame = loadGame;
			GameManager.instance.chooseGame = chooseGame;

			// Resume and no-heart starts play only the FX and wait delayFX; no heart is spent and
			// delayPlay is skipped.
			if (resumeGame || mNoHeart)
			{
				if (playFX)
				{
					playFX.Play(true);
				}
				yield return new WaitForSeconds(delayFX);
			}
			else
			{
				if (flyTo)
				{
					yield return new WaitForSeconds(delayHeart);
					if(!mNoHeart)
						ItemManager.instance.heartItem.itemCount--;

					// Steps the fly-to coroutine inline, yielding each value it returns, so the FX
					// below waits for the flight to finish.
					IEnumerator moveEnum = UIFlyTo.ProcessPlay(flyTo, null);
					while (moveEnum.MoveNext())
					{
						yield return moveEnum.Current;
					}

					if (playFX)
					{
						playFX.Play(true);
					}
					yield return new WaitForSeconds(delayFX);
				}
				else
				{
					yield return new WaitForSeconds(delayHeart);
					if(!mNoHeart)
						ItemManager.instance.heartItem.itemCount--;
				}

				yield return new WaitForSeconds(delayPlay);
			}
			
			if (dialogToClose)
			{
				dialogToClose.CloseDialog();
			}
			
			// Inside a stage the intro status starts play; otherwise navigation moves to the next
			// screen.
			if (StageLogic.instance)
			{
				StageLogic.instance.EnterStatus(StageLogicStatus.Intro);
			}
			else
			{
				Navigation.instance.GoForward();
			}
			
			mIsPlaying = false;
		}

		private void OpenMakeHeartDialog()
		{
			UIDlgPurchaseItem dialog = UIManager.instance.OpenDialog<UIDlgPurchaseItem>(DialogType.PurchaseItem);
			dialog.itemInstance = ItemManager.instance.heartItem.itemInstance;
		}

		/// <summary>
		/// Opens the use-item dialog for hearts, with OnUseItem as its consent callback.
		/// </summary>
		private void OnMakeHeartWithCoin(UIDialogBase dlg, object arg)
		{
			dlg.CloseDialog();

			UIDlgUseItem dialog = UIManager.instance.OpenDialog<UIDlgUseItem>(DialogType.UseItem);
			dialog.itemInstance2 = ItemManager.instance.heartItem.itemInstance;
			dialog.text = "Dialog/Heart/Content";

			dialog.onCancelItem.Add(this.OnCancelUseItem);

			dialog.onUseItem = this.OnUseItem;
		}

		private void OnMakeHeartWithInvite(UIDialogBase dlg, object arg)
		{
			dlg.CloseDialog();
		}

		private void OnCancelUseItem(UIDlgUseItem dialog)
		{
			dialog.CloseDialog();
		}

		/// <summary>
		/// Returning true lets the dialog deduct the heart itself, and mNoHeart keeps PlayGame from
		/// deducting another.
		/// </summary>
		private bool OnUseItem(UIDlgUseItem dialog)
		{
			dialog.CloseDialog();

			mNoHeart = true;

			return true;
		}
	}
}
