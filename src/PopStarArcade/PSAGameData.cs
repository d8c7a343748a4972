/*
 * Keeps one player's progress for the puzzle game and saves it through DataStorageManager as
 * strings, most of them JSON. The data covers opened letters, item counts and heart timer,
 * lifetime stats, weekly best score and stage, score rank, achievement levels and friend
 * invitations. PSAGameData loads all of it once a login is known, then updates stats as the game
 * reports NewGame or LoadGame, StartGame, NewStage, EndStage and EndGame. A current PSAGameLog
 * records the game in progress. PSAGameLogs keeps only the newest few finished games, and an index
 * string records which per-game logs exist.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using NorneFen;
using NorneFen.SNS;
using MiniJSON;

namespace PopStarArcade
{
    // Game, Stage-Specific Data
    public class PSAGameData : DataContainer
    {
        /// <summary>
        /// Storage keys for each saved block; changing one means data saved under the old key is no
        /// longer found by the matching Load method.
        /// </summary>
        public const string KEY_Letter = "PSALetter";
        public const string KEY_Item = "PSAItem";
        public const string KEY_Stats = "PSAStats";
        public const string KEY_Ranks = "PSARanks";
        public const string KEY_Achievements = "PSAAchievements";
        public const string KEY_Invitation = "PSAInvitation";
        
        public int simType;

        /// <summary>
        /// Lifetime counters; gameSeq and stageSeq below are read straight from this object, so
        /// they change when stats load or when NewGame, LoadGame or NewStage increment them.
        /// </summary>
        public PSAGameStats stats = new PSAGameStats();
        /// <summary>
        /// The log of the game in progress; NewStage, EndStage and EndGame dereference it, so
        /// LoadStats, NewGame, LoadGame or StartGame must have set it first.
        /// </summary>
        public PSAGameLog gameLog;
        public PSAGameLogs gameLogs = new PSAGameLogs();
        public PSAStageLogs stageLogs = new PSAStageLogs();
        public int gameSeq { get { return stats.playedGames; } }
        public int stageSeq { get { return stats.playedStages; } }
        
        /// <summary>
        /// Weekly bests stored as plain numeric strings under keyMaxScore and keyMaxStage, which
        /// are instance fields rather than constants.
        /// </summary>
        public int weekMaxScore;
        public int weekMaxStage;
        public string keyMaxScore = "maxScore";
        public string keyMaxStage = "maxStage";
        
        /// <summary>
        /// One flag per letter position; a missing index counts as unopened.
        /// </summary>
        protected List<bool> mLetterOpened = new List<bool>();

        private int mScoreRank;
        /// <summary>
        /// The setter saves only when the value actually changes, so assigning the same rank twice
        /// causes no storage write.
        /// </summary>
        public int scoreRank
        {
            get
            {
                return mScoreRank;
            }
            set
            {
                if (mScoreRank == value)
                    return;
                mScoreRank = value;
                SaveRanks();
            }
        }
        
        /// <summary>
        /// Set for the duration of LoadItems so that any SaveItems call made meanwhile returns
        /// without writing.
        /// </summary>
        private bool mIsLoadingItem;
        
        /// <summary>
        /// Loads at once if already logged in, otherwise waits for the login callback; OnDestroy
        /// removes that callback again.
        /// </summary>
        protected virtual void Awake()
        {
            if (LoginManager.instance.isLoggedIn)
            {
                OnLoggedIn();
            }
            else
            {
                LoginManager.instance.onLoggedIn.Add(OnLoggedIn);
            }
        }
        
        protected virtual void Start()
        {
        }
        
        protected virtual void OnDestroy()
        {
            // Unity object check, so this is skipped when the manager has already been destroyed.
            if (LoginManager.instance)
            {
                LoginManager.instance.onLoggedIn.Remove(OnLoggedIn);
            }
        }

        /// <summary>
        /// LoadStats must finish before any game method runs, because it rebuilds gameLog for the
        /// current gameSeq; LoadAchievements also refreshes the mission manager's receivable count.
        /// </summary>
        private void OnLoggedIn()
        {
            LoadWeekMaxScore();
            LoadLetter();
            LoadItems();
            LoadStats();
            LoadRanks();
            LoadInvitations();
            LoadAchievements();
        }
        
        /// <summary>
        /// Out-of-range and negative indexes return false rather than throwing.
        /// </summary>
        public bool IsLetterOpened(int index) 
        {
            if (index < 0 || index >= mLetterOpened.Count)
                return false;
            return mLetterOpened[index];
        }

        /// <summary>
        /// Pads the list with false up to the index; for example, with 2 entries and index 4, three
        /// falses are added and then entry 4 is set. Only a local save is made here; EndStage
        /// writes the letters through the general save.
        /// </summary>
        public void OpenLetter(int index)
        {
            if (index < 0) 
                return;

            while (index >= mLetterOpened.Count)
            {
                mLetterOpened.Add(false);
            }
            mLetterOpened[index] = true;
            SaveLetter(true);
        }

        /// <summary>
        /// Opens the first not-yet-opened position holding the given character and returns it, or
        /// -1 if none is left; with "POPSTAR" and 'P' where 0 is open, position 2 is opened and
        /// returned.
        /// </summary>
        public int OpenLetter(string letters, char letter) 
        {
            for (int i = 0; i < letters.Length; i++)
            {
                if (letters[i] == letter && !IsLetterOpened(i))
                {
                    OpenLetter(i);
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Clears memory only; nothing is saved until SaveLetter is called.
        /// </summary>
        public void ClearLetter()
        {
            mLetterOpened.Clear();
        }

        /// <summary>
        /// Encodes each flag as one character, so [true,false,true] becomes "101" and an empty list
        /// becomes an empty string. localOnly picks the private local write; otherwise the
        /// two-argument overload is used.
        /// </summary>
        public void SaveLetter(bool localOnly)
        {
            string str = string.Empty;
            for (int a = 0; a < mLetterOpened.Count; a++)
            {
                str += mLetterOpened[a]? "1":"0";
            }
            
            if (localOnly)
            {
                DataStorageManager.instance.SaveString(KEY_Letter, str, DataAccessLevel.Private, DataStorageFlags.Local);
            }
            else
            {
                DataStorageManager.instance.SaveString(KEY_Letter, str);
            }
        }

        /// <summary>
        /// Clears first, so an invalid stored value leaves no letters opened; any character other
        /// than '1' reads as unopened.
        /// </summary>
        public void LoadLetter()
        {
            mLetterOpened.Clear();
            DataStorageValue value = DataStorageManager.instance.LoadString(KEY_Letter);
            if (value.isValid)
            {
                for (int i = 0; i < value.parsed.Length; i++)
                {
                    mLetterOpened.Add(value.parsed[i] == '1'? true:false);
                }
            }
        }
        
        /// <summary>
        /// Writes only while logged in and not loading, so nothing is saved before the stored
        /// counts have been applied.
        /// </summary>
        public void SaveItems()
        {
            if (mIsLoadingItem) return;
            if (!LoginManager.instance.isLoggedIn) return;

            bool useCoin = ItemManager.instance.useCoin;
            
            Dictionary<string, object> json = new Dictionary<string, object>();
            foreach (KeyValuePair<string, ItemInstance> kv in ItemManager.instance.itemDictionary)
            {
                // Items whose template uses coins are left out of this block.
                if (kv.Value.itemTemplate.useCoin) continue;
                
                json.Add(kv.Key, kv.Value.itemCount);
            }
            
            // for heart
            json.Add("heartTime", ItemManager.instance.heart.startTime.ToString());
            // Produces a flat JSON object mapping item key to count plus "heartTime", the same
            // shape LoadItems reads back.
            string value = Json.Serialize(json);

            DataStorageManager.instance.SaveString(KEY_Item, value);
        }

        /// <summary>
        /// Counts are looked up by template guid, so stored entries whose guid matches no
        /// ItemTemplate are skipped.
        /// </summary>
        public void LoadItems()
        {
            mIsLoadingItem = true;
            DataStorageValue value = DataStorageManager.instance.LoadString(KEY_Item);
            if (value.isValid)
            {
                Dictionary<string, object> deserialized = (Dictionary<string, object>)Json.Deserialize(value.parsed);
                foreach (KeyValuePair<string, object> pair in deserialized)
                {
                    ItemTemplate t = ItemManager.instance.GetTemplateByGuid(pair.Key) as ItemTemplate;
                    if (!t) continue;

                    try
                    {
                        if (pair.Value != null)
                        {
                            // MiniJSON returns numbers as wider types, so the value is converted
                            // to int; a value that cannot be converted is logged and only that
                            // item is skipped.
                            ItemManager.instance.SetItemCount(t, (int)Convert.ChangeType(pair.Value, typeof(int)));
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger.LogError("PSAGameData.LoadItems() error : thrown exception on parse '" + value.parsed + "' !!!");
                        Logger.LogException(exception);
                    }
                }

                // for heart
                DateTime dt = Clock.UtcNow;
                // dt keeps its current-time default only if parsing fails, and then the heart
                // start time is left unchanged.
                if (Util.ParseDateTime(deserialized, "heartTime", ref dt))
                {
                    ItemManager.instance.heart.startTime = dt;
                }
            }
            mIsLoadingItem = false;
        }

        /// <summary>
        /// Stores every counter plus the current STATS_VERSION, which LoadStats uses to tell older
        /// saves apart.
        /// </summary>
        public void SaveStats()
        {
            Dictionary<string, object> json = new Dictionary<string, object>();
            json.Add("playedGames", stats.playedGames);
            json.Add("endedGames", stats.endedGames);
            json.Add("playedStages", stats.playedStages);
            json.Add("maxScore", stats.maxScore);
            json.Add("maxStageScore", stats.maxStageScore);
            json.Add("maxPops", stats.maxPops);
            json.Add("maxWeatherScore", stats.maxWeatherScore);
            json.Add("allClears", stats.allClears);
            json.Add("maxAllClears", stats.maxAllClears);
            json.Add("contAllClears", stats.contAllClears);
            json.Add("allClearStageSeq", stats.allClearStageSeq);
            json.Add("lastPlayDate", stats.lastPlayDate.ToString());
            json.Add("contPlayDates", stats.contPlayDates);
            json.Add("statsVersion", PSAGameStats.STATS_VERSION);
            
            string value = Json.Serialize(json);
            DataStorageManager.instance.SaveString(KEY_Stats, value);
        }

        public void LoadStats()
        {
            DataStorageValue value = DataStorageManager.instance.LoadString(KEY_Stats);
            if (value.isValid)
            {
                Dictionary<string, object> deserialized = (Dictionary<string, object>)Json.Deserialize(value.parsed);
                Util.ParseInt(deserialized, "playedGames", ref stats.playedGames);
                Util.ParseInt(deserialized, "playedStages", ref stats.playedStages);
                Util.ParseInt(deserialized, "maxScore", ref stats.maxScore);
                Util.ParseInt(deserialized, "maxStageScore", ref stats.maxStageScore);
                Util.ParseInt(deserialized, "maxPops", ref stats.maxPops);
                Util.ParseInt(deserialized, "maxWeatherScore", ref stats.maxWeatherScore);
                Util.ParseInt(deserialized, "allClears", ref stats.allClears);
                Util.ParseInt(deserialized, "maxAllClears", ref stats.maxAllClears);
                Util.ParseInt(deserialized, "contAllClears", ref stats.contAllClears);
                Util.ParseInt(deserialized, "allClearStageSeq", ref stats.allClearStageSeq);
                Util.ParseDateTime(deserialized, "lastPlayDate", ref stats.lastPlayDate);
                Util.ParseInt(deserialized, "contPlayDates", ref stats.contPlayDates);
                // Saves without endedGames take playedGames as their value.
                if (!Util.ParseInt(deserialized, "endedGames", ref stats.endedGames))
                {
                    stats.endedGames = stats.playedGames;
                }
                // A save without a version is treated as version 0, whose stored maxScore is
                // discarded and reset to 0.
                if (!Util.ParseInt(deserialized, "statsVersion", ref stats.statsVersion))
                {
                    stats.statsVersion = 0;
                }
                
                if (stats.statsVersion == 0)
                {
                    stats.maxScore = 0;
                }
            }
            
            // for gameLogs, stageLogs
            gameLog = new PSAGameLog();
            gameLog.gameSeq = gameSeq;
            gameLog.LoadLog();
            gameLogs.LoadLogs();
            stageLogs.LoadLogs();

            // Averages are computed from the finished-game logs just loaded, so LoadLogs must come
            // first.
            stats.CalculateAverage(gameLogs.gameLogs);
        }

        public void SaveWeekMaxScore()
        {
            // Both values are saved with public access to the network, unlike the other blocks
            // here.
            DataStorageManager.instance.SaveString(keyMaxScore, weekMaxScore.ToString(), DataAccessLevel.PublicAll, DataStorageFlags.Network);
            DataStorageManager.instance.SaveString(keyMaxStage, weekMaxStage.ToString(), DataAccessLevel.PublicAll, DataStorageFlags.Network);
        }

        public void LoadWeekMaxScore()
        {
            DataStorageValue value = DataStorageManager.instance.LoadString(keyMaxScore);
            if (value.isValid)
            {
                // int.TryParse sets the field to 0 when the stored text is not a number.
                int.TryParse(value.parsed, out weekMaxScore);
            }
            value = DataStorageManager.instance.LoadString(keyMaxStage);
            if (value.isValid)
            {
                int.TryParse(value.parsed, out weekMaxStage);
            }
        }

        /// <summary>
        /// Counts a stage and records the reached stage in the current log, taking it from
        /// StageLogic when present and otherwise incrementing it.
        /// </summary>
        public void NewStage()
        {
            stats.playedStages++;
            
            Logger.Log("PSAGameData.NewStage() info : StageSeq (" + stageSeq + ")");
            
            if (StageLogic.instance)
            {
                gameLog.stages = StageLogic.instance.stage;
            }
            else
            {
                gameLog.stages++;
            }

            // A new weekly stage best is saved at once, before the stage is played out.
            if (gameLog.stages > weekMaxStage)
            {
                weekMaxStage = gameLog.stages;
                SaveWeekMaxScore();
            }

            // Saved locally only; EndStage sends the log to the server.
            gameLog.SaveLog(true, false);
            SaveStats();
        }

        /// <summary>
        /// gameLog.EndStage runs first so that the comparisons below see the results of the stage
        /// that just ended.
        /// </summary>
        public void EndStage()
        {
            if (!PSALogic.instance) return;

            gameLog.EndStage();
            gameLog.SaveLog(true, true);
            stageLogs.EndStage();
            SaveLetter(false);

            if (gameLog.score > stats.maxScore)
            {
                stats.maxScore = gameLog.score;
            }
            if (gameLog.score > weekMaxScore)
            {
                weekMaxScore = gameLog.score;
                SaveWeekMaxScore();
            }
            if (gameLog.maxStageScore > stats.maxStageScore)
            {
                stats.maxStageScore = gameLog.maxStageScore;
            }
            if (gameLog.maxPops > stats.maxPops)
            {
                stats.maxPops = gameLog.maxPops;
            }
            if (gameLog.maxWeatherScore > stats.maxWeatherScore)
            {
                stats.maxWeatherScore = gameLog.maxWeatherScore;
            }
            // A board with no cells left counts as an all-clear; allClearStageSeq keeps a repeated
            // EndStage for the same stage from counting it twice, which also leaves contAllClears
            // unchanged.
            if(PSALogic.instance.restCellCount == 0)
            {
                if (stats.allClearStageSeq != stageSeq)
                {
                    stats.allClearStageSeq = stageSeq;
                    stats.allClears++;
                    stats.contAllClears++;
                }
            }
            else
            {
                // Any stage with cells left breaks the streak; for example, streak 3 with best 3
                // drops to 0 while the best stays 3.
                stats.contAllClears = 0;
            }
            if (stats.contAllClears > stats.maxAllClears)
            {
                stats.maxAllClears = stats.contAllClears;
            }
            SaveStats();
        }

        /// <summary>
        /// Starts a fresh log at the current stage, or stage 1 without StageLogic, and records the
        /// player's rank and the ranked users at the start.
        /// </summary>
        public void NewGame()
        {
            stats.playedGames++;
            
            Logger.Log("PSAGameData.NewGame() info : GameSeq (" + gameSeq + ")");
            
            gameLog = new PSAGameLog();

            if (StageLogic.instance)
            {
                gameLog.startStage = StageLogic.instance.stage;
            }
            else
            {
                gameLog.startStage = 1;
            }
            gameLog.gameSeq = gameSeq;
            gameLog.startRank = RankEffectLogic.GetSelfRank(out gameLog.rankUsers);
            
            gameLog.SaveLog(true, false);

            SaveStats();
        }

        /// <summary>
        /// Counts as a new game, but continues from the next stage and carries over the current
        /// final score; the starting rank is set later by StartGame.
        /// </summary>
        public void LoadGame()
        {
            stats.playedGames++;
            
            Logger.Log("PSAGameData.LoadGame() info : GameSeq (" + gameSeq + ")");
            
            gameLog = new PSAGameLog();

            if (StageLogic.instance)
            {
                gameLog.startStage = StageLogic.instance.stage + 1;
            }
            else
            {
                gameLog.startStage = 1;
            }
            gameLog.gameSeq = gameSeq;
            gameLog.score = PSALogic.instance.gameFactors.finalScore;

            gameLog.SaveLog(true, false);

            SaveStats();
        }

        /// <summary>
        /// Creates a log only if none exists, then tracks consecutive play days by local calendar
        /// date.
        /// </summary>
        public void StartGame()
        {
            if (gameLog == null)
            {
                gameLog = new PSAGameLog();
                gameLog.gameSeq = gameSeq;
            }
            gameLog.startRank = RankEffectLogic.GetSelfRank(out gameLog.rankUsers);
            
            DateTime oldDate = stats.lastPlayDate;
            stats.lastPlayDate = Clock.Now;
            // Same day returns without saving; for example, last played yesterday gives 1 day and
            // extends the streak, while three days ago gives 3 and resets it to 1.
            TimeSpan ts = stats.lastPlayDate.Date - oldDate.Date;
            if (ts.TotalDays == 0)
            {
                return;
            }
            else if (ts.TotalDays > 1)
            {
                stats.contPlayDates = 1;
            }
            else
            {
                stats.contPlayDates++;
            }
            SaveStats();
        }

        /// <summary>
        /// A simulated game still counts as ended and updates averages in memory, but is not added
        /// to the log list and nothing is saved.
        /// </summary>
        public void EndGame(bool simulate)
        {
            if (!PSALogic.instance) return;
            
            gameLog.EndGame();
            if (!simulate)
            {
                gameLogs.AddLog(gameLog);
            }
            
            stats.endedGames++;
            stats.CalculateAverage(gameLogs.gameLogs);
            if (!simulate)
            {
                gameLogs.SaveLogs(true);
                SaveStats();
            }
        }
        
        /// <summary>
        /// Stored as {"score": rank}.
        /// </summary>
        public void SaveRanks()
        {
            Dictionary<string, object> json = new Dictionary<string, object>();
            json.Add("score", scoreRank);
            
            string value = Json.Serialize(json);
            
            DataStorageManager.instance.SaveString(KEY_Ranks, value);
        }

        public void LoadRanks()
        {
            DataStorageValue value = DataStorageManager.instance.LoadString(KEY_Ranks);
            if (value.isValid)
            {
                Dictionary<string, object> deserialized = (Dictionary<string, object>)Json.Deserialize(value.parsed);
                
                int score = scoreRank;
                if (Util.ParseInt(deserialized, "score", ref score))
                {
                    // Assigns the field rather than the property, so loading does not trigger
                    // another save.
                    mScoreRank = score;
                }
            }
        }
        
        /// <summary>
        /// Nests mission name, then level name, then fields; zero counts and DateTime.MinValue
        /// dates are left out to keep the JSON small.
        /// </summary>
        public void SaveAchievements()
        {
            Dictionary<string, object> json = new Dictionary<string, object>();
            foreach (MissionData mission in MissionManager.instance.achievements)
            {
                Dictionary<string, object> json2 = new Dictionary<string, object>();
                foreach (MissionLevel level in mission.missionLevels)
                {
                    Dictionary<string, object> json3 = new Dictionary<string, object>();
                    if (level.accomCount != 0)
                    {
                        json3.Add("accomCount", level.accomCount);
                    }
                    if (level.accomDate != DateTime.MinValue)
                    {
                        json3.Add("accomDate", level.accomDate.ToString());
                    }
                    if (level.accomGame != 0)
                    {
                        json3.Add("accomGame", level.accomGame);
                    }
                    if (level.accomStage != 0)
                    {
                        json3.Add("accomStage", level.accomStage);
                    }
                    if (level.accomAction != 0)
                    {
                        json3.Add("accomAction", level.accomAction);
                    }
                    if (level.rewardedCount != 0)
                    {
                        json3.Add("rewardedCount", level.rewardedCount);
                    }
                    if (level.count != 0)
                    {
                        json3.Add("count", level.count);
                    }
                    json2.Add(level.levelName, json3);
                }
                json.Add(mission.missionName, json2);
            }
            string value = Json.Serialize(json);
            DataStorageManager.instance.SaveString(KEY_Achievements, value);
        }
        
        public void LoadAchievements()
        {
            DataStorageValue value = DataStorageManager.instance.LoadString(KEY_Achievements);
            if (value.isValid)
            {
                // Missions and levels that no longer exist are logged and skipped, so old saves
                // with removed entries still load.
                Dictionary<string, object> deserialized = (Dictionary<string, object>)Json.Deserialize(value.parsed);
                foreach (KeyValuePair<string, object> mpair in deserialized)
                {
                    MissionData mission = MissionManager.instance.GetAchievement(mpair.Key);
                    if (mission == null)
                    {
                        Logger.LogWarning("PSAGameData.LoadAchievements() warning : can't find achievement '" + mpair.Key + "' !!!");
                        continue;
                    }
                    Dictionary<string, object> mitem = (Dictionary<string, object>)mpair.Value;
                    
                    foreach (KeyValuePair<string, object> lpair in mitem)
                    {
                        MissionLevel level = mission.GetLevel(lpair.Key);
                        if (level == null)
                        {
                            Logger.LogWarning("PSAGameData.LoadAchievements() warning : can't find level '" + mpair.Key + "." + lpair.Key + "' !!!");
                            continue;
                        }
                        Dictionary<string, object> litem = (Dictionary<string, object>)lpair.Value;
                        
                        // An absent accomCount keeps the level's current value, while every other
                        // absent field is reset to 0 or DateTime.MinValue, matching what
                        // SaveAchievements omits.
                        int val = 0;
                        if (Util.ParseInt(litem, "accomCount", ref val))
                        {
                            level.accomCount = val;
                        }
                        if (!Util.ParseDateTime(litem, "accomDate", ref level.accomDate))
                        {
                            level.accomDate = DateTime.MinValue;
                        }
                        if (!Util.ParseInt(litem, "accomGame", ref level.accomGame))
                        {
                            level.accomGame = 0;
                        }
                        if (!Util.ParseInt(litem, "accomStage", ref level.accomStage))
                        {
                            level.accomStage = 0;
                        }
                        if (!Util.ParseInt(litem, "accomAction", ref level.accomAction))
                        {
                            level.accomAction = 0;
                        }
                        if (!Util.ParseInt(litem, "rewardedCount", ref level.rewardedCount))
                        {
                            level.rewardedCount = 0;
                        }
                        if (!Util.ParseInt(litem, "count", ref level.count))
                        {
                            level.count = 0;
                        }
                    }
                }
            }
            // Runs even when nothing is stored, so the receivable count always reflects the
            // current level data.
            MissionManager.instance.UpdateReceivableCount();
        }

        /// <summary>
        /// Keeps only friends that have "Invitation" mail info, keyed by friend id.
        /// </summary>
        public void SaveInvitations()
        {
            Dictionary<string, object> json = new Dictionary<string, object>();
            foreach (SNSUser friend in SNSManager.instance.CloneFriendsList(false, true, true))
            {
                Dictionary<string, object> mail = friend.GetMailInfo("Invitation");
                if (mail == null) continue;
                json.Add(friend.id, mail);
            }
            string value = Json.Serialize(json);
            DataStorageManager.instance.SaveString(KEY_Invitation, value);
        }
        
        /// <summary>
        /// Tolerates empty or non-object data, unknown friends and non-object entries by skipping
        /// them.
        /// </summary>
        public void LoadInvitations()
        {
            DataStorageValue value = DataStorageManager.instance.LoadString(KEY_Invitation);
            if (!value.isValid || string.IsNullOrEmpty(value.parsed)) return;

            Dictionary<string, object> json = Json.Deserialize(value.parsed) as Dictionary<string, object>;
            if (json == null) return;
            
			foreach (KeyValuePair<string, object> pair in json)
			{
				SNSUser friend = SNSManager.instance.GetFriend(pair.Key);
				if (friend == null) continue;

                Dictionary<string, object> t = pair.Value as Dictionary<string, object>;
                if (t == null) continue;
                
				friend.SetMailInfo("Invitation", t);
			}
        }
    }
    
    /// <summary>
    /// Record of one game, saved under its own key built from gameSeq; dirty marks unsaved changes
    /// for SaveLog.
    /// </summary>
    public class PSAGameLog
    {
        public const string KEY_GameLogPrefix = "PSAGameLog_";
        
        public int gameSeq;
        /// <summary>
        /// Both times default to the moment of construction, in UTC.
        /// </summary>
        public DateTime startTime = Clock.UtcNow;
        public DateTime endTime = Clock.UtcNow;
        public int stages;
        public int startStage;
        public int score;
        public int maxStageScore;
        public int maxPops;
        public int maxWeatherScore;
        public int allClears;
        public int rests;
        public int hammerUsed;
        public int resurrected;
        public int startRank;
        public int endRank;
        /// <summary>
        /// Filled by the rank lookups but not saved by SaveLog, so it is lost on reload.
        /// </summary>
        public List<SNSUser> rankUsers;
        
        public bool dirty = true;
        
        /// <summary>
        /// For example, gameSeq 12 gives "PSAGameLog_12"; PSAGameLogs parses this format back.
        /// </summary>
        public string keyString
        {
            get
            {
                return KEY_GameLogPrefix + gameSeq;
            }
        }
        
        /// <summary>
        /// stages and score take the latest values, the max fields keep the highest value seen, and
        /// rests adds up cells left across stages.
        /// </summary>
        public void EndStage()
        {
            if (!PSALogic.instance) return;
            
            stages = StageLogic.instance.stage;
            score = PSALogic.instance.gameFactors.finalScore;
            maxStageScore = Mathf.Max(maxStageScore, PSALogic.instance.gameFactors.stageScore);
            maxPops = Mathf.Max(maxPops, PSALogic.instance.maxPopCount);
            maxWeatherScore = Mathf.Max(maxWeatherScore, GameFXManager.instance.weatherScore);
            if (PSALogic.instance.restCellCount == 0)
            {
                allClears++;
            }
            rests += PSALogic.instance.restCellCount;
            endTime = Clock.UtcNow;
            
            dirty = true;
        }
        
        /// <summary>
        /// Records the end time and final rank together with the users it was computed against.
        /// </summary>
        public void EndGame()
        {
            if (!PSALogic.instance) return;
            
            endTime = Clock.UtcNow;
            endRank = RankEffectLogic.GetSelfRank(out rankUsers);
            dirty = true;
        }
        
        /// <summary>
        /// force writes even when nothing changed; toServer false keeps the write private and
        /// local, true uses the two-argument overload. Either way the log is then marked clean.
        /// </summary>
        public void SaveLog(bool force = true, bool toServer = false)
        {
            if (!dirty && !force) return;
            
            Dictionary<string, object> json = new Dictionary<string, object>();
            json.Add("gameSeq", gameSeq);
            json.Add("startTime", startTime.ToString());
            json.Add("endTime", endTime.ToString());
            json.Add("stages", stages);
            json.Add("startStage", startStage);
            json.Add("score", score);
            json.Add("maxStageScore", maxStageScore);
            json.Add("maxPops", maxPops);
            json.Add("maxWeatherScore", maxWeatherScore);
            json.Add("allClears", allClears);
            json.Add("rests", rests);
            json.Add("hammerUsed", hammerUsed);
            json.Add("resurrected", resurrected);
            json.Add("startRank", startRank);
            json.Add("endRank", endRank);
            
            string value = Json.Serialize(json);

            if (!toServer)
            {
                DataStorageManager.instance.SaveString(keyString, value, DataAccessLevel.Private, DataStorageFlags.Local);
            }
            else
            {
                DataStorageManager.instance.SaveString(keyString, value);
            }
            
            dirty = false;
        }
        
        /// <summary>
        /// Fields absent from the stored JSON keep their current values; dirty is cleared only when
        /// data was found.
        /// </summary>
        public void LoadLog()
        {
            DataStorageValue value = DataStorageManager.instance.LoadString(keyString);
            if (value.isValid)
            {
                Dictionary<string, object> deserialized = Json.Deserialize(value.parsed) as Dictionary<string, object>;
                
                Util.ParseInt(deserialized, "gameSeq", ref gameSeq);
                Util.ParseDateTime(deserialized, "startTime", ref startTime);
                Util.ParseDateTime(deserialized, "endTime", ref endTime);
                Util.ParseInt(deserialized, "stages", ref stages);
                Util.ParseInt(deserialized, "startStage", ref startStage);
                Util.ParseInt(deserialized, "score", ref score);
                Util.ParseInt(deserialized, "maxStageScore", ref maxStageScore);
                Util.ParseInt(deserialized, "maxPops", ref maxPops);
                Util.ParseInt(deserialized, "maxWeatherScore", ref maxWeatherScore);
                Util.ParseInt(deserialized, "allClears", ref allClears);
                Util.ParseInt(deserialized, "rests", ref rests);
                Util.ParseInt(deserialized, "hammerUsed", ref hammerUsed);
                Util.ParseInt(deserialized, "resurrected", ref resurrected);
                Util.ParseInt(deserialized, "startRank", ref startRank);
                Util.ParseInt(deserialized, "endRank", ref endRank);
                dirty = false;
            }
        }
    }

    /// <summary>
    /// Holds the most recent finished games in ascending gameSeq order, capped at maxGameLogs.
    /// </summary>
    [Serializable]
    public class PSAGameLogs
    {
        public const string KEY_GameLogs = "PSAGameLogs";
        
        public int maxGameLogs = 5;
        public List<PSAGameLog> gameLogs = new List<PSAGameLog>();
        
        /// <summary>
        /// Rejects a log whose gameSeq is not above the last one, so the list stays ascending with
        /// no repeats.
        /// </summary>
        public void AddLog(PSAGameLog gameLog)
        {
            // ignore older log
            if (gameLogs.Count > 0 && gameLogs[gameLogs.Count - 1].gameSeq >= gameLog.gameSeq)
            {
                return;
            }
            
            gameLogs.Add(gameLog);
            
            // Drops the oldest entries and blanks their local storage; for example, with logs 3 to
            // 7, adding 8 removes log 3.
            while(gameLogs.Count > maxGameLogs)
            {
                // remove local
                DataStorageManager.instance.SaveString(gameLogs[0].keyString, string.Empty, DataAccessLevel.Private, DataStorageFlags.Local);
                gameLogs.RemoveAt(0);
            }
        }

        /// <summary>
        /// Builds an index such as "PSAGameLog_3/PSAGameLog_4/", trailing slash included; only logs
        /// marked dirty are written again.
        /// </summary>
        public void SaveLogs(bool toServer)
        {
            string value = string.Empty;
            
            foreach (PSAGameLog log in gameLogs) 
            {
                value += log.keyString + "/";
                log.SaveLog(false, toServer);
            }
            
            if (!toServer)
            {
                DataStorageManager.instance.SaveString(KEY_GameLogs, value, DataAccessLevel.Private, DataStorageFlags.Local);
            }
            else
            {
                DataStorageManager.instance.SaveString(KEY_GameLogs, value);
            }
        }
        
        /// <summary>
        /// Rebuilds the list from the index, then loads each log from its own key.
        /// </summary>
        public void LoadLogs()
        {
            gameLogs.Clear();
            
            DataStorageValue value = DataStorageManager.instance.LoadString(KEY_GameLogs);
            if (value.isValid)
            {
                // Empty pieces, such as the one after the trailing slash, are dropped.
                string[] parsed = value.parsed.Split(new char[]{'/'}, StringSplitOptions.RemoveEmptyEntries);
                foreach (string str in parsed)
                {
                    // Strips the key prefix and any quote characters, leaving the number; pieces
                    // that do not parse as an int are skipped.
                    string val = str.Replace(PSAGameLog.KEY_GameLogPrefix, string.Empty).Replace("\"", string.Empty);
                    int gameSeq;
                    if (!int.TryParse(val, out gameSeq))
                    {
                        continue;
                    }
                    PSAGameLog gameLog = new PSAGameLog();
                    gameLog.gameSeq = gameSeq;
                    gameLog.LoadLog();
                    gameLogs.Add(gameLog);
                }
            }
        }
    }
}
