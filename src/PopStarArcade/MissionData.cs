/*
 * Defines the serialized shape of a mission: a MissionData holding one or more MissionLevels, each
 * with its own target, reward and completion record. MissionLevel.IsMissionSatisfied tests the
 * current game state against the mission's type. The accom fields record when a level was last
 * satisfied, so MissionManager can skip repeats within the same day, game, stage or action.
 * Validate must run before use, because it links each level back to its mission, which
 * IsMissionSatisfied reads, and sets the check flags that choose which repeat guard applies.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using NorneFen;

namespace PopStarArcade {
	[System.Serializable]
	public class StageMissionConfig {
		/// <summary>
		/// The stage mission pop target is drawn from minPopCount through maxPopCount inclusive.
		/// Its score is the target times popScoreFactor, for example 7 × 100 = 700, while a
		/// cleared-cell mission scores clearScore.
		/// </summary>
		public int minPopCount = 5;
		public int maxPopCount = 10;
		public int popScoreFactor = 100;
		public int clearScore = 1000;
	}
	
	[System.Serializable]
	public class MissionReward {
		public MissionRewardType rewardType;
		[Item]
		public string rewardGuid;
		/// <summary>
		/// The amount per completion; the granted count is this value times the completions not yet
		/// rewarded.
		/// </summary>
		public float rewardValue;
	}
	
	[System.Serializable]
	public class MissionLevelType {
		public string levelName;
		public string onSpriteName;
		public string offSpriteName;
		public GameFX receivableFX = new GameFX();
	}
	
	[System.Serializable]
	public class MissionLevel : IDataContainer {
		public string levelName = string.Empty;
		/// <summary>
		/// targetCount is the number of satisfied checks needed for one completion; targetContCount
		/// is the run length used by the Cont mission types.
		/// </summary>
		public int targetCount = 1;
		public int targetContCount = 1;
		public MissionReward reward = new MissionReward();
		
		[NonSerialized]
		public MissionData mission;
		DataManager.DataClass mDataClass;
		MissionLevelType mLevelType;
		
		/// <summary>
		/// Progress toward targetCount; it drops back by targetCount at each completion.
		/// </summary>
		[NonSerialized]
		public int count;

		/// <summary>
		/// Completions so far; rewardedCount lags behind it until the reward is claimed.
		/// </summary>
		int mAccomCount;
		[NonSerialized]
		public System.DateTime accomDate;
		//! ¿Ï·áµËÀÌ µÇ¾úÀ» ¶§ÀÇ ÇØ´ç ½ºÅ×ÀÌÁö ¹øÈ£
		[NonSerialized]
		public int accomGame;
		[NonSerialized]
		public int accomStage;
		[NonSerialized]
		public int accomAction;
		[NonSerialized]
		[DataObservable]
		public bool justAccomplished;
		[NonSerialized]
		public int rewardedCount;
		/// <summary>
		/// Lets the level be completed again after its first completion.
		/// </summary>
		public bool loop;
		
		public float targetValue;
		public bool hideValue;

		public MissionLevel() {
		}
		
		#region Data Container

		/// <summary>
		/// Cached after the first lookup. It stays null, and the lookup is retried, while no
		/// DataManager exists.
		/// </summary>
		public DataManager.DataClass dataClass { get {
			if (mDataClass == null && DataManager.instance) {
				mDataClass = DataManager.instance.GetDataClass(this);
			}
			return mDataClass;
		} }

		public string[] dataNames { get { return dataClass.dataNames; } }
		
		public void UpdateData() {
			if (DataManager.instance) {
				DataManager.instance.UpdateData(this);
			}
		}
		
		public void UpdateData( string dataName ) {
			if (DataManager.instance) {
				DataManager.instance.UpdateData(this, dataName);
			}
		}
		
		public void UpdateData( string dataName, object dataValue ) {
			if (DataManager.instance) {
				DataManager.instance.UpdateData(this, dataName, dataValue);
			}
		}

		public void UpdateData( string dataName, double fromValue, double toValue, float delay, float duration ) {
			if (DataManager.instance) {
				DataManager.instance.UpdateData(this, dataName, fromValue, toValue, delay, duration);
			}
		}
		#endregion
			
		//! ¹Ì¼ÇÀÇ ¹ÌÇ¥½Ã ·¹º§ Å¸ÀÔ
		public MissionLevelType levelType {
			get {
				if (mLevelType == null) {
					// Looked up by levelName once and cached. A name with no match yields null and
					// is looked up again on the next read.
					mLevelType = MissionManager.instance.GetLevelType(levelName);
				}
				return mLevelType;
			}
		}
		
		//! Åë°è°¡ °¢CountÀÏ ¶§¸¶´Ù ´Þ¼º ½Ç Çö Àû¿ë
		[DataObservable]
		public int accomCount { 
			get { return mAccomCount; } 
			set { 
				// Any change, including a reset to zero, sets justAccomplished and publishes the
				// new value; writing the same value does nothing.
				if (mAccomCount == value) return; 
				
				mAccomCount = value; 
				justAccomplished = true;
				UpdateData("accomCount", value );
			}
		}
		
		public bool accomplished { get { return accomCount > 0;}}
		/// <summary>
		/// A level that has been completed can be completed again only when loop is set.
		/// </summary>
		public bool accomplishable { get { return accomCount == 0 || loop; } }
		/// <summary>
		/// True while some completions are still unrewarded.
		/// </summary>
		public bool receivable { get { return accomCount > rewardedCount; } }
		
		//~  stage mission (Level 0 ¸¸ Áö¿øÇÔ)
		//! ¿øÇÏ´Â ¹Ì¼ÇÀÌ ¼º°øÇß½À´Ï±î?
		public bool IsMissionSatisfied(PSAGameData gameData, float value) {
			// value is read only by the PopCount and ContPopCount cases; the other cases read
			// grid, score, weather, log or stats state directly.
			switch (mission.missionType) {
				case MissionType.ClearTypedCell:
					return PSALogic.instance.gameGrid.GetLeftCell(mission.cellSubType) == 0;
				case MissionType.AllClears :
					return gameData.stats.contAllClears != 0;
				case MissionType.GameScore : 
				  	return PSALogic.instance.gameFactors.finalScore >= (int)targetValue;	
				case MissionType.StageScore:
					return PSALogic.instance.gameFactors.stageScore >= (int)targetValue; 
				case MissionType.WeatherScore:
					return GameFXManager.instance.weatherScore >= (int)targetValue;
				case MissionType.PopCount:
					return value >= targetValue;
				case MissionType.MissionClear:
					return MissionManager.instance.stageMission.missionLevels[0].accomplished;
				case MissionType.ContAllClears:
					return gameData.stats.contAllClears >= targetContCount;
				case MissionType.ContStageScore:
					// Needs each of the last targetContCount stage logs to score at or above the
					// target; having fewer logs than that fails.
					if (gameData.stageLogs.stageLogs.Count < targetContCount) {
						return false;
					}
				
					for (int i = 1; i <= targetContCount; ++i) {
						if (gameData.stageLogs.stageLogs[gameData.stageLogs.stageLogs.Count - i].score < (int)targetValue) return false;
					}
					return true;
				case MissionType.ContPopCount:
					// The current pop counts as one entry in the run, so only the previous
					// targetContCount - 1 logs are checked. With a run of 3 and a target of 8,
					// pops of 9 now plus logged maxPops of 8 and 10 pass, while a single log
					// fails.
					if (value < (int)targetValue) return false;
				
					if (gameData.stageLogs.stageLogs.Count < targetContCount -1) {
						return false;
					}
				
					for (int i = 1; i <= targetContCount - 1; ++i) {
						if (gameData.stageLogs.stageLogs[gameData.stageLogs.stageLogs.Count - i].maxPops < (int)targetValue) {
							return false;
						}
					}
					return true;
				case MissionType.ContWeatherScore:
					// Uses the same run rule as ContPopCount, with the current weather score as
					// the newest entry.
					if (GameFXManager.instance.weatherScore < (int)targetValue) return false;
				
					if (gameData.stageLogs.stageLogs.Count < targetContCount -1) {
						return false;
					}
				
					for (int i = 1; i <= targetContCount - 1; ++i) {
						if (gameData.stageLogs.stageLogs[gameData.stageLogs.stageLogs.Count - i].weatherScore < targetValue) {
							return false;
						}
					}
					return true;
				case MissionType.ContMissionClear :
					// Uses the same run rule, with the current stage mission as the newest entry;
					// each earlier stage needs a nonzero missionScore.
					if (MissionManager.instance.stageMission.missionLevels[0].accomplished == false) return false;
				
					if (gameData.stageLogs.stageLogs.Count < targetContCount -1) {
						return false;
					}
				
					for (int i = 1; i <= targetContCount - 1; ++i) {
						if (gameData.stageLogs.stageLogs[gameData.stageLogs.stageLogs.Count - i].missionScore == 0) {
							return false;
						}
					}
					return true;
				case MissionType.AllClearPopCount:
					if (gameData.stats.contAllClears == 0) return false;
					return PSALogic.instance.lastPopCount >= (int)targetValue;
				case MissionType.ExactTargetScore:
					return PSALogic.instance.gameFactors.finalScore == PSALogic.instance.gameFactors.targetScore;
				case MissionType.ExactScore:
					return PSALogic.instance.gameFactors.finalScore == (int)targetValue;
				case MissionType.PlayGame:
					// Fails for the client type named Dummy or while Clock.isSystemTime is set.
					return NorneFen.Network.NetworkManager.instance.clientType != "Dummy" && Clock.isSystemTime == false;
				case MissionType.ContPlayGame:
					return NorneFen.Network.NetworkManager.instance.clientType != "Dummy" && Clock.isSystemTime == false && gameData.stats.contPlayDates >= targetContCount;
				// Any mission type without a case here is never satisfied.
				default :
					return false;
			}
		}
	}
		
	[System.Serializable]
	public class MissionData {
		public string missionName = string.Empty;
		public string missionDesc = string.Empty;
		public MissionType missionType = MissionType.PopCount;
		public List<MissionLevel> missionLevels = new List<MissionLevel>();
		
		public MissionScope missionScope;
		public string valueFormat;
		
		
		//! ±âº» ¹Ì¼Ç Å¸ÀÔÀ» Data °¡Á®¿À±â À§ÇÔ
		[NonSerialized]
		public bool checkDate;
		[NonSerialized]
		public bool checkStage;
		[NonSerialized]
		public bool checkGame;
		[NonSerialized]
		public bool checkAction;
		[NonSerialized]
		public bool checkMission;
		
		//! stage mission ÀÏ °æ¿ì
		public int cellSubType;
		
		//! recievableCount
		public int recievableCount {
			// Counts the levels that have unrewarded completions, not the number of rewards owed.
			get {
				int count = 0;
				
				foreach (var level in missionLevels) {
					if (level.receivable) count++;
				}
				
				return count;
			}
		}
		
		//! stage mission 일때의 점수
		public int score {
			get {
				// Only stage-scoped missions with at least one level score anything; the value
				// matches what AccomplishStageMission adds.
				if (missionScope != MissionScope.Stage || missionLevels.Count == 0) return 0;
				if (missionType == MissionType.PopCount) return (int)missionLevels[0].targetValue * MissionManager.instance.stageMissionConfig.popScoreFactor; 
				if (missionType == MissionType.ClearTypedCell) return MissionManager.instance.stageMissionConfig.clearScore;
				return 0;
			}
		}
		
		//! 미션 검증로직
		public void Validate() {
			// Guarantees that a level 0 exists, because stage mission code indexes it directly.
			if (missionLevels.Count == 0) {
				missionLevels.Add(new MissionLevel());
			}
			foreach (var level in missionLevels) {
				level.mission = this;
			}
			
			// Clears four of the guard flags before the switch sets the one that matches the type.
			checkDate = false;
			checkGame = false;
			checkStage = false;
			checkAction = false;
			
			switch (missionType) {
				case MissionType.PlayGame:
				case MissionType.ContPlayGame:
					checkDate = true;
					break;
				case MissionType.GameScore:
				case MissionType.ExactScore:
					checkGame = true;
					break;
				case MissionType.StageScore:
				case MissionType.WeatherScore:
				case MissionType.ContStageScore:
				case MissionType.ContWeatherScore:
				case MissionType.ContAllClears:
				case MissionType.AllClearPopCount:
				case MissionType.ExactTargetScore:
				case MissionType.ClearTypedCell:
				case MissionType.AllClears:
					checkStage = true;
					break;
				case MissionType.MissionClear:
				case MissionType.ContMissionClear:
					checkMission = true;
					break;
				case MissionType.PopCount:
				case MissionType.ContPopCount:
					checkAction = true;
					break;
			}
		}
		
		//! 미션 레벨을 이름별로 검색
		public MissionLevel GetLevel(string levelName) {
			// Returns the first level with that name, or null when none matches.
			foreach (var level in missionLevels) {
				if (level.levelName == levelName) return level;
			}
			return null;
		}
	}
}
