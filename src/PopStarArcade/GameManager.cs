/*
 * Keeps the chosen game type and mode, the resume, load and choose flags, and the user's score
 * data. On Awake it removes the frame-rate limit set by vSync, creates the network request
 * handlers, and hooks all dialog button clicks.
 */
using UnityEngine;
using System;

using NorneFen;
using NorneFen.UI;
using NorneFen.FX;
using NorneFen.Network;

namespace PopStarArcade
{
	public class GameManager : ManagerBase<GameManager>
	{
		[DataObservable]
		public GameType gameType;

		[NonSerialized]
		public bool resumeGame = false;

		[NonSerialized]
		public bool loadGame = false;

		private PHWorldRank mPHWorldRank;
		private PHBillingType mPHBillingType;
		private PHDiamondCount mPHDiamondCount;
		private PHUploadPurchaseStar mPHUploadPurchaseStar;
		private PHUploadPurchaseItem mPHUploadPurchaseItem;
		private PHUploadUseItem mPHUploadUseItem;

		protected override void Awake()
		{
			base.Awake();

			Application.targetFrameRate = 6000;
			// With vSync off, targetFrameRate decides the frame cap.
			QualitySettings.vSyncCount = 0;
			
			mPHWorldRank = new PHWorldRank();
			mPHBillingType = new PHBillingType();
			mPHDiamondCount = new PHDiamondCount();
			mPHUploadPurchaseStar = new PHUploadPurchaseStar();
			mPHUploadPurchaseItem = new PHUploadPurchaseItem();
			mPHUploadUseItem = new PHUploadUseItem();
			
			// A static event, so it is removed in OnDestroy to stop callbacks after this manager
			// is gone.
			UIDialogButton.onStaticClick.Add(OnClickDialogButton);
		}
		
		protected virtual void OnDestroy()
		{
			UIDialogButton.onStaticClick.Remove(OnClickDialogButton);
		}
		
		[DataObservable]
		public GameMode gameMode = GameMode.Normal;
		
		[NonSerialized]
		public bool chooseGame = true;
		
		public GameUserData userData = new GameUserData();
		
		public void AddScore(int score)
		{
			// Goes through the score setter, which also raises bestScore and notifies observers.
			userData.score += score;
		}
		
		void OnGUI()
		{
			var lastGUIColor = GUI.color;
			GUI.color = Color.white;
			
			// Draws a white "." in a 25×25 box at the top-left corner, then restores the previous
			// GUI color.
			GUI.Label(new Rect(0, 0, 25, 25), ".");
			
			GUI.color = lastGUIColor;
		}
		
		private void OnClickDialogButton(UIDialogButton button)
		{
			// Each dialog button click runs the plugin's show action, but only while its manager
			// reports itself active.
			if (WapsManagerUnity.isActive) {
				WapsManagerPlugin.popShowAction();
			}
		}
	}
}
