/*
 * Fills a statistics dialog from the saved game stats, then asks the server for the world rank of
 * the best score. Every label is optional and is skipped when unassigned. With a list anchor set,
 * filling waits one frame for the dialog to show, then enables the anchor. It waits a second frame
 * for the anchor's layout before writing any text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NorneFen;
using NorneFen.Network;
using NorneFen.UI;
using UnityEngine;

namespace PopStarArcade
{
	public class UIDlgStatistics : UIDialogBase
	{
		public UILocalizedLabel		labelButton;
		public UILabel				playedGame;
		public UILabel				playedStage;
		public UILabel				maxScore;
		public UILabel				worldRank;
		public GameObject			waitingWorldRank;
		public UILabel				maxStageScore;
		public UILabel				maxPops;
		public UILabel				maxWeatherScore;
		public UILabel				allClears;
		public UILabel				maxAllClears;
		public UILabel				averageScore;
		public UILabel				averageStageScore;
		public UILabel				averageRests;
		public UILabel				averageAllClears;
		public UIAnchor				listAnchor;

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
			if (listAnchor)
			{
				// Wait for showing dialog
				yield return 0;
				// Activate list anchor
				listAnchor.enabled	= true;
				// Wait for caclulating table position
				yield return 0;
			}

			PSAGameData	gameData	= PSADataManager.instance.gameData;
			if (playedStage)
				playedStage.text		= gameData.stats.playedStages.ToString("N0");
			if (playedGame)
				playedGame.text			= gameData.stats.playedGames.ToString("N0");
			if (maxScore)
				maxScore.text			= gameData.stats.maxScore.ToString("N0");
			if (maxStageScore)
				maxStageScore.text		= gameData.stats.maxStageScore.ToString("N0");
			if (maxPops)
				maxPops.text			= gameData.stats.maxPops.ToString("N0");
			if (maxWeatherScore)
				maxWeatherScore.text	= gameData.stats.maxWeatherScore.ToString("N0");
			if (allClears)
				allClears.text			= gameData.stats.playedStages == 0 ? "0" : ((float)gameData.stats.allClears / gameData.stats.playedStages).ToString("P1");
			if (maxAllClears)
				maxAllClears.text		= gameData.stats.maxAllClears.ToString("N0");
			if (averageScore)
				averageScore.text		= gameData.stats.averageScore.ToString("N0");
			if (averageStageScore)
				averageStageScore.text	= gameData.stats.averageStageScore.ToString("N0");
			if (averageRests)
				averageRests.text		= gameData.stats.averageRests.ToString("N0");
			if (averageAllClears)
				averageAllClears.text	= gameData.stats.averageAllClears.ToString("P1");
			if (worldRank)
			{
				// Offline, no request is sent and the label keeps this text.
				worldRank.text			= "Loading...";
				if (LoginManager.instance.isOnline)
				{
					if (waitingWorldRank)
						waitingWorldRank.SetActive(true);
					// The rank is requested for the stored maximum score; OnWorldRank receives the
					// answer.
					PHWorldRank.instance.RequestWorldRank(PSADataManager.instance.gameData.stats.maxScore, OnWorldRank);
				}
			}
			// Done
			yield break;
		}

		private void OnWorldRank(WorldRankRequest request, WorldRankResponse response)
		{
			// The waiting indicator is hidden on both success and error.
			if (waitingWorldRank)
				waitingWorldRank.SetActive(false);
			if (worldRank)
			{
				if (response.errorCode == ErrorCode.OK)
				{
					// Shows rank, total and the rank's share of the total, so rank 150 of 1000
					// reads 150/1,000 with about 15.0 percent.
					worldRank.text		= response.Rank.ToString("N0") + "/" + response.Count.ToString("N0") + " (" + ((float)response.Rank / response.Count).ToString("P1") + ")";
					worldRank.gameObject.SetActive(true);
				}
				else
				{
					worldRank.text		= "Error.";
				}
			}
		}
	}
}
