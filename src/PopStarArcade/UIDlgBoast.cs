/*
 * Boast dialog comparing the player with one other user. The caller sets both ranks and otherUser
 * before Start; Start fills both panels with rank, name, best score and picture. ProcessChange
 * then swaps the two panels with iTween and adds a sideways offset taken from a curve while they
 * move. Afterwards it replaces the ranking view with the boast choice. Both buttons close the
 * dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorneFen;
using NorneFen.SNS;
using NorneFen.UI;

namespace PopStarArcade
{
	/// <summary>
	/// 타경전
	/// </summary>
	public class UIDlgBoast : UIDialogBase
	{
		public int selfRank;
		public int otherRank;
		[System.NonSerialized]
		public SNSUser selfUser;
		[System.NonSerialized]
		public SNSUser otherUser;

		public GameObject changeRanking;
		public GameObject selectBoast;

		public Transform objectSelf;
		public UILabel labelSelfRank;
		public UILabel labelSelfScore;
		public UILabel labelSelfName;
		public UITexture textureSelf;

		public Transform objectOther;
		public UILabel labelOtherRank;
		public UILabel labelOtherScore;
		public UILabel labelOtherName;
		public UITexture textureOther;

		public UILabel labelText;

		public float moveDuration = 1f;
		public iTween.EaseType easeType = iTween.EaseType.easeInOutCirc;
		public float boastStartDelay = 1f;
		public float boastEndDelay = 0.5f;
		public AnimationCurve sideOffsetCurve = AnimationCurve.Linear(0f, 0f, 1f, 0f);
		public float sideOffsetScale = 60f;

		protected override void Start()
		{
			base.Start();

			// The player always comes from SNSManager; anything set in selfUser before Start is
			// replaced.
			selfUser = SNSManager.instance.selfUser;

			labelSelfRank.text = selfRank.ToString("N0");
			labelSelfName.text = selfUser.name;
			labelSelfScore.text = selfUser[ManagerBase<PSADataManager>.instance.gameData.keyMaxScore].number.ToString("N0");

			UIManager.instance.LoadTexture(selfUser.pictureURL, textureSelf);

			labelOtherRank.text = otherRank.ToString("N0");
			labelOtherName.text = otherUser.name;
			labelOtherScore.text = otherUser[ManagerBase<PSADataManager>.instance.gameData.keyMaxScore].number.ToString("N0");

			UIManager.instance.LoadTexture(otherUser.pictureURL, textureOther);

			// The boast message includes the player's formatted best score.
			labelText.text = string.Format(LocalizationManager.instance.Get("Dialog/Boast/Content"), labelSelfScore.text);

			StartCoroutine(ProcessChange());
		}

		IEnumerator ProcessChange()
		{
			changeRanking.SetActive(true);
			selectBoast.SetActive(false);

			// Both start positions are read before moving, so each panel moves to the other's old
			// place.
			Vector3 selfPosition = objectSelf.localPosition;
			Vector3 otherPosition = objectOther.localPosition;

			yield return new WaitForSeconds(boastStartDelay);

			iTween.MoveTo(objectSelf.gameObject, iTween.Hash("position", otherPosition, "islocal", true, "easeType", easeType.ToString(), "time", moveDuration));
			iTween.MoveTo(objectOther.gameObject, iTween.Hash("position", selfPosition, "islocal", true, "easeType", easeType.ToString(), "time", moveDuration));
			yield return null;

			float elapsed = 0f;
			float alpha = 0f;
			// Runs until elapsed reaches moveDuration; alpha is clamped to 1 on the last frame.
			while(alpha < 1f)
			{
				yield return null;
				elapsed += Time.deltaTime;
				alpha = Mathf.Clamp01(elapsed / moveDuration);
				var offsetX = sideOffsetCurve.Evaluate(alpha);
				// The curve value is scaled by sideOffsetScale and pushes the player left and the
				// other user right. The default curve is flat at zero, so by default there is no
				// side offset.
				objectSelf.localPosition += Vector3.left * offsetX * sideOffsetScale;
				objectOther.localPosition += Vector3.right * offsetX * sideOffsetScale;

			}

			yield return new WaitForSeconds(boastEndDelay);

			// The boast buttons appear only after boastEndDelay once the swap is done.
			changeRanking.SetActive(false);
			selectBoast.SetActive(true);
		}

		public void OnClickClose()
		{
			CloseDialog();
		}

		public void OnClickSend()
		{
			CloseDialog();
		}
	}
}
