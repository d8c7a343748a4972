using UnityEngine;
using NorneFen.UI;

namespace NorneFen.GGame
{
	/// <summary>
	/// The dialog a tutorial runs in: board and cell objects are lifted into its panels, its texts
	/// show the tutorial's words, and while waiting for a touch a click on it ends the wait.
	/// </summary>
	public class UITutorialDialog : UIDialogBase
	{
		[System.NonSerialized]
		public TutorialLogic	tutorialLogic;

		public UIPanel		boardPanel;
		public UIPanel		cellPanel;
		/// <summary>
		/// One label for each text type.
		/// </summary>
		public UILabel[]	labelTexts = new UILabel[0];
		public GameObject	touchGuide;

		private Vector3[]	mLabelPositions;
		private bool		mWaitingTouch;

		protected override void Awake()
		{
			base.Awake();
			mLabelPositions = new Vector3[labelTexts.Length];
			for(int i = 0; i < labelTexts.Length; i++)
			{
				mLabelPositions[i] = labelTexts[i].transform.localPosition;
				labelTexts[i].text = string.Empty;
			}
			if(touchGuide) touchGuide.SetActive(false);
		}

		/// <summary>
		/// The sub cameras, which draw the lifted objects, take the place and view of the camera
		/// the objects were seen through, so they stay where they were on screen.
		/// </summary>
		public void AlignCamera(Camera camera)
		{
			foreach(Camera subCamera in subCameras)
			{
				subCamera.transform.position = camera.transform.position;
				subCamera.transform.rotation = camera.transform.rotation;
				subCamera.orthographicSize = camera.orthographicSize;
				subCamera.rect = camera.rect;
			}
		}

		public void ShowText(string text, int textType, Vector3 offset, Color color)
		{
			UILabel label = labelTexts[textType];
			label.text = LocalizationManager.instance.Get(text);
			label.color = color;
			label.transform.localPosition = mLabelPositions[textType] + offset;
		}

		public void WaitForTouch()
		{
			mWaitingTouch = true;
			if(touchGuide) touchGuide.SetActive(true);
		}

		void OnClick()
		{
			if(!mWaitingTouch) return;
			mWaitingTouch = false;
			if(touchGuide) touchGuide.SetActive(false);
			tutorialLogic.waitForTouch = false;
		}
	}
}
