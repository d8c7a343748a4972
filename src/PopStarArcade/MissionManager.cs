/*
 * Runs the achievements and the per-stage mission. Awake validates every configured achievement
 * and sorts it into a list by mission type. The game calls hooks such as StartGame, EndPop,
 * EndStage or EndGame; each hook checks only its own list, appends newly satisfied missions to the
 * caller's list and saves when any were found. GameScore and StageScore missions sit in both the
 * pop list and the stage list, so they are checked at either point. The stage mission is handled
 * separately: MakeStageMission draws a random cell type and pop target, and the CheckStageMission
 * methods award its score once it is met.
 */
using UnityEngine;
using NorneFen;
using System.Collections.Generic;
using System;

namespace PopStarArcade
{
    public class MissionManager : ManagerBase<MissionManager>
    {
        /// <summary>
        /// Follows the online state at Awake and after each login. While it is false, checks and
        /// saves do nothing.
        /// </summary>
        public bool isAchievementEnabled = true;
        /// <summary>
        /// The total number of levels with unrewarded completions across all achievements.
        /// </summary>
        [DataObservable] public int receivableCount;

        public StageMissionConfig stageMissionConfig = new StageMissionConfig();
        /// <summary>
        /// Built at runtime rather than loaded with the configuration.
        /// </summary>
        [NonSerialized] public MissionData stageMission = new MissionData();

        public MissionLevelType[] levelTypes = new MissionLevelType[0];
        public MissionData[] achievements = new MissionData[0];

        /// <summary>
        /// Buckets filled in Awake; each hook checks only its own bucket.
        /// </summary>
        List<MissionData> mPopMissions = new List<MissionData>();
        List<MissionData> mStageMissions = new List<MissionData>();
        List<MissionData> mGameMissions = new List<MissionData>();
        List<MissionData> mWeatherMissions = new List<MissionData>();
        List<MissionData> mMissionMissions = new List<MissionData>();
        List<MissionData> mPlayMissions = new List<MissionData>();

        public float missionFxDelay = 1f;

        public bool stageMissionCleared
        {
            get
            {
                // False when the stage mission has no levels, which avoids indexing an empty list.
                return (stageMission.missionLevels.Count > 0) && (stageMission.missionLevels[0].accomplished == true);
            }
        }

        protected override void Awake()
        {
            base.Awake();

            isAchievementEnabled = LoginManager.instance.isOnline;
            // Re-evaluated on every login, so going online later enables achievements.
            LoginManager.instance.onLoggedIn.Add(() => isAchievementEnabled = LoginManager.instance.isOnline);

            stageMission.missionScope = MissionScope.Stage;

            foreach (MissionData achievement in achievements)
            {
                achievement.Validate();

                // A mission whose type is not listed here is logged and left out of every bucket,
                // so it is never checked.
                switch (achievement.missionType)
                {
                    case MissionType.PopCount:
                    case MissionType.ContPopCount:
                    case MissionType.ClearTypedCell:
                        {
                            mPopMissions.Add(achievement);
                        }
                        break;
                    case MissionType.ContStageScore:
                    case MissionType.ContAllClears:
                    case MissionType.AllClearPopCount:
                    case MissionType.ExactTargetScore:
                    case MissionType.AllClears:
                        {
                            mStageMissions.Add(achievement);
                        }
                        break;
                    case MissionType.ExactScore:
                        {
                            mGameMissions.Add(achievement);
                        }
                        break;
                    case MissionType.WeatherScore:
                    case MissionType.ContWeatherScore:
                        {
                            mWeatherMissions.Add(achievement);
                        }
                        break;
                    case MissionType.MissionClear:
                    case MissionType.ContMissionClear:
                        {
                            mMissionMissions.Add(achievement);
                        }
                        break;
                    case MissionType.PlayGame:
                    case MissionType.ContPlayGame:
                        {
                            mPlayMissions.Add(achievement);
                        }
                        break;
                    case MissionType.GameScore:
                    case MissionType.StageScore:
                        {
                            // Placed in both buckets, so these scores are checked after each pop
                            // and again at stage end.
                            mPopMissions.Add(achievement);
                            mStageMissions.Add(achievement);
                        }
                        break;
                    default:
                        Logger.LogException(new NotImplementedException("MissionManager.Awake() exception : not implemented '" + achievement.missionType.ToString() + "' !!!"));
                        break;
                }
            }
        }

        public MissionLevelType GetLevelType(string levelName)
        {
            foreach (var levelType in levelTypes)
            {
                if (levelType.levelName == levelName)
                {
                    return levelType;
                }
            }

            return null;
        }

        public void MakeStageMission()
        {
            // Validate runs first so that level 0 exists before it is indexed.
            stageMission.Validate();

            stageMission.missionType = MissionType.PopCount;
            // Both draws are inclusive because Random.Range excludes its int upper bound: cell
            // types run from 1 to maxStarTypes, and targets from minPopCount to maxPopCount.
            stageMission.cellSubType = UnityEngine.Random.Range(1, PSALogic.instance.maxStarTypes + 1);
            stageMission.missionLevels[0].targetValue = UnityEngine.Random.Range(stageMissionConfig.minPopCount, stageMissionConfig.maxPopCount + 1);
            // Resetting the count to zero makes the new mission accomplishable again.
            stageMission.missionLevels[0].accomCount = 0;
        }

        public void SetupStageMission()
        {
            stageMission.Validate();

            // Raises Mission_Accomplished with false when the stage mission is already done.
            if (stageMission.missionLevels[0].accomplished == true)
            {
                EventManagerBase<EventType>.instance.ThrowEvent(EventType.Mission_Accomplished, false);
            }
        }

        public MissionData GetAchievement(string missionName)
        {
            foreach (var achievement in achievements)
            {
                if (achievement.missionName == missionName)
                {
                    return achievement;
                }
            }

            return null;
        }

        /// <summary>
        /// Checks the weather missions with a value of 0. It returns true, and saves, only when at
        /// least one mission was satisfied.
        /// </summary>
        public bool StartWeather(List<MissionData> accomplished)
        {
            if (CheckMissions(mWeatherMissions, PSADataManager.instance.gameData, 0f, accomplished) == true)
            {
                SaveAchievements();
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs the same weather check as StartWeather.
        /// </summary>
        public bool StopWeather(List<MissionData> accomplished)
        {
            if (CheckMissions(mWeatherMissions, PSADataManager.instance.gameData, 0f, accomplished) == true)
            {
                SaveAchievements();
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The only hook that passes a real value: popCount becomes the value that PopCount and
        /// ContPopCount compare against.
        /// </summary>
        public bool EndPop(List<MissionData> accomplished, int popCount)
        {
            if (CheckMissions(mPopMissions, PSADataManager.instance.gameData, popCount, accomplished) == true)
            {
                SaveAchievements();
            }
            else
            {
                return false;
            }

            return true;
        }

        public bool EndStageMission(List<MissionData> accomplished)
        {
            if (CheckMissions(mMissionMissions, PSADataManager.instance.gameData, 0f, accomplished) == true)
            {
                SaveAchievements();
            }
            else
            {
                return false;
            }

            return true;
        }

        public bool EndStage(List<MissionData> accomplished)
        {
            if (CheckMissions(mStageMissions, PSADataManager.instance.gameData, 0f, accomplished) == true)
            {
                SaveAchievements();
            }
            else
            {
                return false;
            }

            return true;
        }

        public bool StartGame(List<MissionData> accomplished)
        {
            if (CheckMissions(mPlayMissions, PSADataManager.instance.gameData, 0f, accomplished) == true)
            {
                SaveAchievements();
            }
            else
            {
                return false;
            }

            return true;
        }

        public bool EndGame(List<MissionData> accomplished)
        {
            if (CheckMissions(mGameMissions, PSADataManager.instance.gameData, 0f, accomplished) == true)
            {
                SaveAchievements();
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// An item reward grants rewardValue items per unrewarded completion: accomCount 3,
        /// rewardedCount 1 and rewardValue 5 give 10 items. An empty guid grants nothing.
        /// </summary>
        public void RewardAchievement(MissionLevel achievementLevel)
        {
            ItemTemplate reward;
            int reward_count;
            switch (achievementLevel.reward.rewardType)
            {
                case MissionRewardType.Item:
                    {
                        if (string.IsNullOrEmpty(achievementLevel.reward.rewardGuid) == false)
                        {
                            reward = ItemManager.instance.GetTemplateByGuid(achievementLevel.reward.rewardGuid) as ItemTemplate;
                            reward_count = (achievementLevel.accomCount - achievementLevel.rewardedCount) * (int)achievementLevel.reward.rewardValue;
                            ItemManager.instance.AddItem(reward, reward_count);
                            NorneFen.Network.PHLogCount.instance.RequestLogCount(reward.itemName, "Achievement", achievementLevel.mission.missionName + "." + achievementLevel.levelType.ToString(), reward_count, ItemManager.instance.GetItem(reward.guid).itemCount);
                        }
                    }
                    break;
            }

            // Marks all completions as rewarded whatever the reward type, so other reward types
            // are only cleared here.
            achievementLevel.rewardedCount = achievementLevel.accomCount;

            UpdateReceivableCount();
            SaveAchievements();
        }

        public void UpdateReceivableCount()
        {
            // Recomputed from scratch on each call, then published.
            receivableCount = 0;
            foreach (var achievement in achievements)
            {
                receivableCount += achievement.recievableCount;
            }

            UpdateData("receivableCount", receivableCount);
        }

        public void SaveAchievements()
        {
            // Returns early while achievements are disabled, so nothing is written.
            if (isAchievementEnabled == false)
            {
                return;
            }

            PSADataManager.instance.gameData.SaveAchievements();
        }

        bool CheckMissions(List<MissionData> missions, PSAGameData gameData, float value, List<MissionData> accomplished)
        {
            if (isAchievementEnabled == false)
            {
                return false;
            }

            bool isMissionClear = false;
            // Checks every mission without stopping at the first hit, so one call can report
            // several.
            foreach (var mission in missions)
            {
                if (CheckMission(mission, gameData, value) == true)
                {
                    isMissionClear = true;
                    accomplished.Add(mission);
                }
            }

            return isMissionClear;
        }

        bool CheckMission(MissionData mission, PSAGameData gameData, float value)
        {
            if (isAchievementEnabled == false)
            {
                return false;
            }

            // These sequence numbers and the action count are stamped on each satisfied level, and
            // the guards below compare against those stamps.
            int gameSeq = PSADataManager.instance.gameData.gameSeq;
            int stageSeq = PSADataManager.instance.gameData.stageSeq;
            int actionSeq = PSALogic.instance.gameActions.Count;

            MissionLevel currLevel = null;

            foreach (var missionLevel in mission.missionLevels)
            {
                // A completed level that does not loop is skipped, but skipping it does not end
                // the walk.
                if (missionLevel.accomplishable == false)
                {
                    continue;
                }

                if (mission.checkDate == true)
                {
                    // A date mission counts at most once per calendar day, and not at all while
                    // Clock.isSystemTime is set.
                    if (Clock.isSystemTime == true || missionLevel.accomDate.Date == Clock.Now.Date)
                    {
                        continue;
                    }
                }
                if (mission.checkStage == true)
                {
                    if (missionLevel.accomStage == stageSeq)
                    {
                        continue;
                    }
                }
                if (mission.checkGame == true)
                {
                    if (missionLevel.accomGame == gameSeq)
                    {
                        continue;
                    }
                }
                // An action mission can count again only after a new action or a new stage.
                if (mission.checkAction == true)
                {
                    if (missionLevel.accomStage == stageSeq && missionLevel.accomAction == actionSeq)
                    {
                        continue;
                    }
                }

                if (missionLevel.IsMissionSatisfied(gameData, value) == true)
                {
                    // With a targetCount of 3, the third satisfied check moves count from 3 back
                    // to 0 and raises accomCount by one; the first two checks only advance count.
                    missionLevel.count++;
                    if (missionLevel.count >= missionLevel.targetCount)
                    {
                        missionLevel.count -= missionLevel.targetCount;
                        missionLevel.accomCount++;
                    }

                    currLevel = missionLevel;

                    // The stamps are set on every satisfied check, including one that did not
                    // complete the level.
                    missionLevel.accomDate = Clock.Now;
                    missionLevel.accomGame = gameSeq;
                    missionLevel.accomStage = stageSeq;
                    missionLevel.accomAction = actionSeq;
                }
                else
                {
                    // Levels are ordered. A failing level stops the walk, so later levels are
                    // tested only when the earlier ones pass in the same check.
                    break;
                }
            }

            // Returns true once any level was satisfied, even if that check did not complete a
            // level.
            if (currLevel == null)
            {
                return false;
            }

            UpdateReceivableCount();

            return true;
        }

        public bool CheckStageMissionPopCount(int cellSubType, int popCount)
        {
            // The stage mission is off in Simple mode.
            if (GameManager.instance.gameMode == GameMode.Simple)
            {
                return false;
            }

            if (stageMission.missionLevels.Count == 0 || stageMission.missionLevels[0].accomplishable == false)
            {
                return false;
            }

            // Needs the matching cell type and at least the target number of pops in a single pop.
            if (stageMission.missionType == MissionType.PopCount && stageMission.cellSubType == cellSubType && popCount >= (int)stageMission.missionLevels[0].targetValue)
            {
                AccomplishStageMission(stageMission);
                return true;
            }

            return false;
        }

        public bool CheckStageMissionClear()
        {
            if (GameManager.instance.gameMode == GameMode.Simple)
            {
                return false;
            }

            if (stageMission.missionLevels.Count == 0 || stageMission.missionLevels[0].accomplishable == false)
            {
                return false;
            }

            PSAGrid gameGrid = PSALogic.instance.gameGrid;
            // Met once no cells of the chosen type remain on the grid.
            if (stageMission.missionType == MissionType.ClearTypedCell && gameGrid.GetLeftCell(stageMission.cellSubType) == 0)
            {
                AccomplishStageMission(stageMission);
                return true;
            }

            return false;
        }

        public void AccomplishStageMission(MissionData mission)
        {
            Logger.Log("MissionManager.AccomplishStageMission() info : mission (" + mission.missionType.ToString() + ")");
            PSAFactors gameFactors = PSALogic.instance.gameFactors;

            // Validate guarantees that level 0 exists before it is incremented.
            mission.Validate();

            // The increment makes the level non-accomplishable unless it loops, so the mission is
            // not met twice.
            mission.missionLevels[0].accomCount++;
            if (mission.missionType == MissionType.ClearTypedCell)
            {
                // The score matches MissionData.score: clearScore here, or the target times
                // popScoreFactor below, for example 8 × 100 = 800.
                gameFactors.AddScore(stageMissionConfig.clearScore, PSAScoreType.Mission, true);
            }
            else if (mission.missionType == MissionType.PopCount)
            {
                gameFactors.AddScore((int)(mission.missionLevels[0].targetValue * stageMissionConfig.popScoreFactor), PSAScoreType.Mission, true);
            }

            EventManagerBase<EventType>.instance.ThrowEvent(EventType.Mission_Accomplished, true);
        }
    }
}
