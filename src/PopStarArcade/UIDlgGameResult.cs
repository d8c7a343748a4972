/*
 * Runs the end-of-game result dialog. A coroutine started from Start reveals the stage, a counting
 * score and a high-score banner in timed steps, then shows the result panel. Pressing share swaps
 * the result panel for the share panel, saves a screenshot under a timestamped name and plays the
 * photo and share tweens. The four share buttons then pass the saved image path and a numeric
 * channel code to AlvaraHelper when a network is available. objectResult and objectShare are
 * toggled so that only one panel shows at a time, and imgName carries the screenshot name from the
 * share coroutine to the share handlers.
 */
using UnityEngine;
using System.Collections;
using NorneFen.UI;
using NorneFen.SNS;
using NorneFen.Mail;
using NorneFen.Network;
using NorneFen.FX;
using NorneFen;
using System.IO;

namespace PopStarArcade
{
	public class UIDlgGameResult : UIDialogBase {

		#region Inspector Settable
		
		public UILabel						targetScore;
		
		public UILabel						gameStage;
		
		public UILabel						gameScore;
		
		public UILabel						highScore;
		
		public UITexture					textureSelf;
		
		public GameObject[]					objectNormalScore = new GameObject[0];
		
		public GameObject[]					objectHighScore = new GameObject[0];
		
		public GameObject[]					objectLifeHighScore = new GameObject[0];

		public GameObject[]					objectWeekHighScore = new GameObject[0];

		public iTweenDebut					stageDebut;
		
		public iTweenDebut					highScoreDebut;
		
		public AudioClip					audioScore;
		
		public AudioClip					audioDebut;
		
		public AudioClip					audioHighScore;
		
		public float						initDelay = 1.5f;
		
		public float						stageDelay = 1f;
		
		public float						scoreDelay = 0.5f;
		
		public float						highScoreDelay = 1f;
		
		public float						scoringTime = 2f;

		// for share
		public GameObject					objectResult;

		public GameObject					objectShare;

		public float						delayShare = 0.1f;

		public float						delayPhoto = 1f;

		public AudioClip					audioPhoto;

		public UITweener[]					photoTweeners = new UITweener[0];

		public UITweener[]					shareTweeners = new UITweener[0];

		/// <summary>
		/// Name of the last captured screenshot. It is cleared at the start of each share and set
		/// once ProcessShare builds the name.
		/// </summary>
		private string						imgName = null;

		/// <summary>
		/// Folder that holds the screenshots; the share handlers append imgName to it.
		/// </summary>
		private string path = Application.persistentDataPath + "/ShareImg/";

		public UIButton shareQQ;

		public UIButton shareQQZone;

		public UIButton shareWeiXin;

		public UIButton shareWeiXinMoments;

		#endregion

		protected override void Start()
		{
			base.Start();
			
			// Button handlers are wired in code. All four share buttons are activated only for the
			// "SNSQQ" and "WeChat" SNS types; for any other type they keep their scene state.
			StartCoroutine(ProcessResult());
			EventDelegate.Add(this.shareQQ.onClick, OnClickQQ);
            EventDelegate.Add(this.shareQQZone.onClick, OnClickQQZone);
            EventDelegate.Add(this.shareWeiXin.onClick, OnClickWeChat);
            EventDelegate.Add(this.shareWeiXinMoments.onClick, OnClickWeChatMoments);
            if (SNSManager.instance.snsType == "SNSQQ")
            {
				this.shareQQ.gameObject.SetActive(true);
				this.shareQQZone.gameObject.SetActive(true);
				this.shareWeiXin.gameObject.SetActive(true);
				this.shareWeiXinMoments.gameObject.SetActive(true);
            }
			else if (SNSManager.instance.snsType == "WeChat")
			{
				this.shareQQ.gameObject.SetActive(true);
                this.shareQQZone.gameObject.SetActive(true);
				this.shareWeiXin.gameObject.SetActive(true);
                this.shareWeiXinMoments.gameObject.SetActive(true);
            }
		}

		#region Logic
		
		IEnumerator ProcessResult()
		{
			int finalScore = PSALogic.instance.gameFactors.finalScore;
			int maxScore = PSADataManager.instance.gameData.weekMaxScore;
			
			objectResult.SetActive(false);
			objectShare.SetActive(false);

			if (textureSelf) {
				UIManager.instance.LoadTexture(SNSManager.instance.selfUser.pictureURL, textureSelf);
			}
			
			if (targetScore) {
				targetScore.text = PSALogic.instance.gameFactors.targetScore.ToString("N0");
			}
			
			if (highScore) {
				highScore.text = maxScore.ToString("N0");
			}
			
			if (gameStage) {
				gameStage.text = StageLogic.instance.stage.ToString("N0");
			}
			
			if (gameScore) {
				gameScore.text = "0";
			}
			
			// Example: a week max of 5,000, a lifetime max of 8,000 and a final score of 6,000
			// give isNormalScore false, isLifeBest false and isWeekBest true, so the high-score
			// and week-best objects show.
			bool isNormalScore = maxScore > finalScore;

			bool isLifeBest = finalScore >= PSADataManager.instance.gameData.stats.maxScore;

			bool isWeekBest = !isNormalScore && !isLifeBest;

			foreach (GameObject go in objectNormalScore)
				go.SetActive(isNormalScore);
			
			foreach (GameObject go in objectHighScore)
				go.SetActive(!isNormalScore);

			foreach (GameObject go in objectLifeHighScore)
				go.SetActive(isLifeBest);
			
			foreach (GameObject go in objectWeekHighScore)
				go.SetActive(isWeekBest);

			// In the stage step, when a debut clip is set, the sound plays at stageDebut.showTime
			// and the remainder of stageDelay is waited afterwards, so the step lasts stageDelay
			// either way.
			yield return new WaitForSeconds(initDelay);
			
			if (stageDebut) {
				stageDebut.gameObject.SetActive(true);
				
				if (audioDebut) {
					yield return new WaitForSeconds(stageDebut.showTime);
					SoundManager.instance.PlaySound(audioDebut, SoundType.UI);
					yield return new WaitForSeconds(stageDelay - stageDebut.showTime);
				}
				else {
					yield return new WaitForSeconds(stageDelay);
				}
			}
			
			if (gameScore) {
				// The score counts up over about scoringTime seconds at finalScore / scoringTime
				// per second, doubled below 1,000. Example: 600 with scoringTime 2 gives 300,
				// doubled to 600 per second, so the count takes about one second. Each frame adds
				// speed times deltaTime, capped at finalScore, and plays the tick sound. A final
				// score of 0 skips the loop.
				float scoreSpeed = finalScore / scoringTime;

				if (finalScore < 1000) {
					scoreSpeed *= 2;
				}
				
				float score = 0;

				while (score < finalScore) {
					gameScore.text = score.ToString("N0");
					yield return null;
					score += Mathf.Clamp(scoreSpeed * Time.deltaTime, 0, finalScore);
					
					if (audioScore)
						SoundManager.instance.PlaySound(audioScore, SoundType.UI);
				}

				// The loop only displays values below finalScore, so the exact total is written
				// here.
				gameScore.text = finalScore.ToString("N0");
				yield return new WaitForSeconds(scoreDelay);
			}
			
			// The condition maxScore <= finalScore means the banner also plays on a tie with the
			// weekly maximum, matching !isNormalScore.
			if (highScoreDebut && maxScore <= finalScore) {
				highScoreDebut.gameObject.SetActive(true);
				
				if (audioDebut) {
					yield return new WaitForSeconds(highScoreDebut.showTime);
					SoundManager.instance.PlaySound(audioDebut, SoundType.UI);
					yield return new WaitForSeconds(highScoreDelay - highScoreDebut.showTime);
				}
				else {
					yield return new WaitForSeconds(highScoreDelay);
				}
				
				if (audioHighScore)
					SoundManager.instance.PlaySound(audioHighScore, SoundType.UI);
			}
			
			// The result panel appears only after every timed step has finished.
			objectResult.SetActive(true);
		}

		IEnumerator ProcessShare() {

			imgName = null;

			objectResult.SetActive(false);
			objectShare.SetActive(true);

			// Waiting one frame lets the share panel be active in the frame that gets captured.
			yield return null;
			
			if (!File.Exists(path)) {
				Directory.CreateDirectory(path);
			}
			
			DirectoryInfo dir = new DirectoryInfo(path);
			// The "shareImg" PlayerPrefs key marks that an earlier screenshot was saved. When it
			// is set, every PNG in the folder is deleted so that only the new image remains.
			if(!string.IsNullOrEmpty(PlayerPrefs.GetString("shareImg"))){
				foreach (FileInfo f in dir.GetFiles("*.png"))
					f.Delete();
				PlayerPrefs.DeleteKey("shareImg");
			}

			// The name is the number of milliseconds since the Unix epoch, taken in local time and
			// rounded away from zero; for example, 1.5 ms becomes 2.
			System.DateTime startTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0, 0));
			System.DateTime nowTime = System.DateTime.Now;
			long unixTime = (long)System.Math.Round((nowTime - startTime).TotalMilliseconds, System.MidpointRounding.AwayFromZero);
			imgName = unixTime + ".png";

			Application.CaptureScreenshot("ShareImg/" + imgName);
			PlayerPrefs.SetString("shareImg", imgName);

			// delayShare and delayPhoto separate the capture, the photo tweens and the share
			// tweens. The photo tweens' objects are activated, while the share tweeners are only
			// enabled.
			yield return new WaitForSeconds(delayShare);
			
			if (audioPhoto)
				SoundManager.instance.PlaySound(audioPhoto, SoundType.UI);
			
			foreach (UITweener tweener in photoTweeners) {
				tweener.gameObject.SetActive(true);
				tweener.ResetToBeginning();
				tweener.PlayForward();
			}
			
			yield return new WaitForSeconds(delayPhoto);
			
			foreach (UITweener tweener in shareTweeners) {
				tweener.enabled = true;
				tweener.ResetToBeginning();
				tweener.PlayForward();
			}
		}
		#endregion

		#region Action

		public void OnClickClose()
		{
			CloseDialog();
		}

		public void OnClickExit()
		{
			Navigation.instance.GoBack();
		}
		
		/// <summary>
		/// Closes the dialog first, then tells StageLogic to enter WaitRetry.
		/// </summary>
		public void OnClickRetry()
		{
			CloseDialog();
			StageLogic.instance.EnterStatus(StageLogicStatus.WaitRetry);
		}

		/// <summary>
		/// The last argument is a channel code passed to AlvaraHelper as is; without a network
		/// nothing happens. Before any share has run, imgName is null and the path is just the
		/// folder.
		/// </summary>
		public void OnClickQQ()
		{
			if (AlvaraHelper.IsNetWork())
			{
				Logger.Log("Enter into OnClickQQ");
				AlvaraHelper.ShareToFriends(path + imgName, 1);
			}
		}

        public void OnClickQQZone()
		{
			if (AlvaraHelper.IsNetWork())
			{
				Logger.Log("Enter into OnClickQQZone");
                AlvaraHelper.ShareToFriendsCircle(path + imgName, 4);
			}
		}

        public void OnClickWeChat()
		{
			if (AlvaraHelper.IsNetWork())
			{
				Logger.Log("Enter into OnClickWeChat");
                AlvaraHelper.ShareToFriends(path + imgName, 2);
			}
		}

        public void OnClickWeChatMoments()
		{
			if (AlvaraHelper.IsNetWork())
			{
				Logger.Log("Enter into OnClickWeChatMoments");
                AlvaraHelper.ShareToFriendsCircle(path + imgName, 6);
			}
		}

		public void OnClickShare() {
			StartCoroutine(ProcessShare());
		}

		/// <summary>
		/// Opens a common dialog with a localisation key as its text and one OK button;
		/// OnToFriendOK opens the same dialog.
		/// </summary>
		public void OnPublishOK() {
			UIDlgCommon dlg = UIManager.instance.OpenDialog<UIDlgCommon>(DialogType.Common);
			dlg.title = string.Empty;
			dlg.showCloseButton = false;
			dlg.text = "Message/ShareSucceeded";
			dlg.AddLabelButton("Button/OK", true, null);
		}

		public void OnToFriendOK() {
            UIDlgCommon dlg = UIManager.instance.OpenDialog<UIDlgCommon>(DialogType.Common);
            dlg.title = string.Empty;
            dlg.showCloseButton = false;
            dlg.text = "Message/ShareSucceeded";
            dlg.AddLabelButton("Button/OK", true, null);
		}
		#endregion
	}
}
