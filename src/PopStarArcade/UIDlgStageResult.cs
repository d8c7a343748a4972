/*
 * Plays the end-of-stage score tally. Start runs ProcessResult, which resets every label, waits
 * initDelay and then animates five groups in turn: best pop, remaining cells, weather, mission and
 * total. Within each group the labels count up in parallel through ProcessScoring, and each group
 * waits scoringTime plus scoringDelay before the next starts. Skip serves one button. While the
 * tally runs it stops all coroutines and writes the final values at once; after the tally it
 * clears the level and closes the dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NorneFen;
using NorneFen.FX;
using NorneFen.Mail;
using NorneFen.UI;
using NorneFen.Network;

namespace PopStarArcade
{
	public class UIDlgStageResult : UIDialogBase
	{
		public UILocalizedLabel		labelButton;
		public UISprite				spriteSkip;
		public UISprite				spriteNextStage;
		// Best popping
		public UICellType			bestCellType;
		public UILabel				bestCount;
		public UILabel				bestScore;
		// Rest cells
		public UILabel				restCount;
		public UILabel				restScore;
		public GameObject			restPerfect;
		// Weather
		public UICellType			weatherCellType;
		public UILabel				weatherTime;
		public UILabel				weatherScore;
		// Mission
		public UICellType			missionCellType;
		public UILabel				labelMissionCount;
		public UILabel				labelMissionScore;
		public GameObject			missionSuccess;
		public GameObject			missionFailure;
		// Total
		public UILabel				totalScore;
		// Configurations
		public float				initDelay			= 1;
		/// <summary>
		/// With the defaults the full tally takes about 1 + 5 × (1 + 0.5) = 8.5 seconds before the
		/// NextStage button appears.
		/// </summary>
		public float				scoringTime			= 1;
		public float				scoringDelay		= 0.5f;
		public Vector3				punchAmount			= new Vector3(0.5f, 0.5f, 0);
		public float				punchDuration		= 0.2f;
		public float				audioStampDelay		= 0.15f;

		public AudioClip			audioOpen;
		public AudioClip			audioStamp;

		// States
		private bool				mProcessingResult;
		/// <summary>
		/// Set only in OnDestroy, so it reads true once the dialog is being destroyed.
		/// </summary>
		[NonSerialized()]
		public bool					closing;

		/**
		 * Monobehaviour methods.
		 */
		protected override void Start()
		{
			base.Start();
			StartCoroutine(ProcessResult());
		}

		IEnumerator ProcessResult()
		{
			// Skip reads this flag to choose between finishing the tally at once and closing the
			// dialog.
			mProcessingResult	= true;
			// Use spirites for skip.
			if (spriteSkip)
				spriteSkip.gameObject.SetActive(true);
			if (spriteNextStage)
				spriteNextStage.gameObject.SetActive(false);
			// SFX
			if (audioOpen)
				SoundManager.instance.PlaySound(audioOpen, SoundType.FX);
			// Use "Skip" for next button
			if (labelButton)
				labelButton.key		= "Skip";

			// Initialize result
			restPerfect.SetActive(false);
			missionSuccess.SetActive(false);
			missionFailure.SetActive(false);
			bestCellType.cellType	= GameCellType.Star;
			bestCellType.starType	= PSALogic.instance.maxPopStarType;
			bestCount.text			= "0";
			bestScore.text			= "0";
			restCount.text			= "0";
			// The remaining-cells score starts from the all-clear bonus, the same start value its
			// count-up uses later.
			restScore.text			= PSALogic.instance.allClearBonus.ToString("N0");
			weatherCellType.cellType= GameCellType.Weather;
			weatherCellType.weather	= PSALogic.instance.stageWeather;
			weatherTime.text		= "0";
			weatherScore.text		= "0";
			missionCellType.cellType= GameCellType.Star;
			MissionData	mission		= MissionManager.instance.stageMission;
			mission.Validate();
			missionCellType.starType	= mission.cellSubType;
			// Only the first mission level is shown: its target value here, and its accomplished
			// flag later for the stamp and score.
			labelMissionCount.text	= mission.missionLevels[0].targetValue.ToString("N0");
			labelMissionScore.text	= "0";
			totalScore.text			= "0";

			// Initial delay
			yield return new WaitForSeconds(initDelay);

			// Best popping
			StartCoroutine(ProcessScoring(bestCount, 0, PSALogic.instance.maxPopCount, scoringTime, false));
			// Count and score animate together; the wait below lets both finish, plus
			// scoringDelay, before the next group starts.
			StartCoroutine(ProcessScoring(bestScore, 0, PSALogic.CalculateScore(PSALogic.instance.maxPopCount), scoringTime, true));
			// wait
			yield return new WaitForSeconds(scoringTime + scoringDelay);

			// Rest cells
			if (PSALogic.instance.restCellCount == 0)
			{
				// SFX
				if (audioStamp)
					SoundManager.instance.PlaySound(audioStamp, SoundType.FX, 1, 1, false, audioStampDelay);
				// The perfect stamp appears only when no cells remain.
				restPerfect.SetActive(true);
			}
			StartCoroutine(ProcessScoring(restCount, 0, PSALogic.instance.restCellCount, scoringTime, false));
			StartCoroutine(ProcessScoring(restScore, PSALogic.instance.allClearBonus, PSALogic.instance.CalculateBonus(PSALogic.instance.restCellCount), scoringTime, true));
			// wait
			yield return new WaitForSeconds(scoringTime + scoringDelay);

			// Weather
			StartCoroutine(ProcessScoring(weatherTime, 0, Mathf.RoundToInt(PSALogic.instance.weatherDuration), scoringTime, false));
			StartCoroutine(ProcessScoring(weatherScore, 0, GameFXManager.instance.weatherScore, scoringTime, true));
			// wait
			yield return new WaitForSeconds(scoringTime + scoringDelay);

			// Stamp mission result
			// SFX
			if (audioStamp)
				SoundManager.instance.PlaySound(audioStamp, SoundType.FX, 1, 1, false, audioStampDelay);
			if (mission.missionLevels[0].accomplished)
			{
				missionSuccess.SetActive(true);
			}
			else
			{
				missionFailure.SetActive(true);
			}
			// An unaccomplished mission counts from 0 to 0, so the label stays 0 but still gets
			// the punch effect.
			StartCoroutine(ProcessScoring(labelMissionScore, 0, mission.missionLevels[0].accomplished ? mission.score : 0, scoringTime, true));
			// wait
			yield return new WaitForSeconds(scoringTime + scoringDelay);
			// Total score
			StartCoroutine(ProcessScoring(totalScore, 0, PSALogic.instance.gameFactors.stageScore, scoringTime, true));
			// wait
			yield return new WaitForSeconds(scoringTime + scoringDelay);

			// Close
			if (labelButton)
				labelButton.key	= "NextStage";
			if (spriteSkip)
				spriteSkip.gameObject.SetActive(false);
			if (spriteNextStage)
				spriteNextStage.gameObject.SetActive(true);

			// Done
			mProcessingResult	= false;
		}

		IEnumerator ProcessScoring(UILabel label, int start, int end, float time, bool punch)
		{
			float	elapsed		= 0;
			while (elapsed < time)
			{
				// Linear count-up: going from 0 to 1,000 over 1 second, the label reads 250 at
				// 0.25 seconds elapsed.
				label.text	= Mathf.RoundToInt(Mathf.Lerp(start, end, elapsed / time)).ToString("N0");
				yield return 0;
				elapsed		+= Time.deltaTime;
			}
			// The loop stops before elapsed reaches time, so the exact end value is written here;
			// with time 0 or less only this line runs.
			label.text	= end.ToString("N0");
			if (punch)
				iTween.PunchScale(label.gameObject, punchAmount, punchDuration);
		}

		protected override void OnDestroy()
		{
			// Raised before the base teardown runs.
			closing				= true;
			base.OnDestroy();
		}

		/// <summary>
		/// Save and Retry both do nothing when StageLogic.instance is missing.
		/// </summary>
		public void Save()
		{
			// Save and retry
			if (StageLogic.instance)
				StageLogic.instance.OpenSaveDialog();
		}

		public void Retry()
		{
			// Dialog
			if (StageLogic.instance)
				StageLogic.instance.OpenRetryDialog(false);
		}

		public void Skip()
		{
			// Skip result
			if (!mProcessingResult)
			{
				// A press after the tally has finished reports the level as cleared to
				// AlvaraHelper and then closes the dialog.
				AlvaraHelper.ClearLevel("level");
				// Close dialog
				CloseDialog();
				return;
			}
			mProcessingResult	= false;
			// Stops ProcessResult and every count-up started on this component, so none of them
			// overwrites the final values written below.
			StopAllCoroutines();

			// Show result immediately
			// Best popping
			bestCellType.cellType	= GameCellType.Star;
			bestCellType.starType	= PSALogic.instance.maxPopStarType;
			bestCount.text			= PSALogic.instance.maxPopCount.ToString("N0");
			bestScore.text			= PSALogic.CalculateScore(PSALogic.instance.maxPopCount).ToString("N0");
			// Rest cells
			if (PSALogic.instance.restCellCount == 0)
			{
				// Disabling iTweenDebut before activation makes the stamp appear at once, without
				// its entry animation.
				restPerfect.GetComponent<iTweenDebut>().enabled	= false;
				restPerfect.SetActive(true);
			}
			restCount.text			= PSALogic.instance.restCellCount.ToString("N0");
			restScore.text			= PSALogic.instance.CalculateBonus(PSALogic.instance.restCellCount).ToString("N0");
			// Weather
			weatherCellType.cellType= GameCellType.Weather;
			weatherCellType.weather	= PSALogic.instance.stageWeather;
			weatherTime.text		= Mathf.RoundToInt(PSALogic.instance.weatherDuration).ToString("N0");
			weatherScore.text		= GameFXManager.instance.weatherScore.ToString("N0");
			// Mission
			MissionData	mission		= MissionManager.instance.stageMission;
			mission.Validate();
			missionCellType.cellType	= GameCellType.Star;
			missionCellType.starType	= mission.cellSubType;
			labelMissionCount.text	= mission.missionLevels[0].targetValue.ToString("N0");
			labelMissionScore.text	= mission.missionLevels[0].accomplished ? mission.score.ToString("N0") : "0";
			// Stamp mission result
			if (mission.missionLevels[0].accomplished)
			{
				missionSuccess.GetComponent<iTweenDebut>().enabled	= false;
				missionSuccess.SetActive(true);
			}
			else
			{
				missionFailure.GetComponent<iTweenDebut>().enabled	= false;
				missionFailure.SetActive(true);
			}
			// Total score
			totalScore.text			= PSALogic.instance.gameFactors.stageScore.ToString("N0");
			// Close
			if (labelButton)
				labelButton.key	= "NextStage";
			if (spriteSkip)
				spriteSkip.gameObject.SetActive(false);
			if (spriteNextStage)
				spriteNextStage.gameObject.SetActive(true);
		}
	}
}
