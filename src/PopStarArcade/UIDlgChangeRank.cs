/*
 * Dialog holding score labels and two users; Start runs ProcessChange, which ends at once, and
 * both buttons close it.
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
	/// 换名次
	/// </summary>
	public class UIDlgChangeRank : UIDialogBase
	{
		public UILabel gameScore;
		public UILabel highScore;

		[System.NonSerialized]
		public SNSUser upUser;
		[System.NonSerialized]
		public SNSUser downUser;

		protected override void Start()
		{
			base.Start();

			StartCoroutine(ProcessChange());
		}

		IEnumerator ProcessChange()
		{
			yield break;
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
