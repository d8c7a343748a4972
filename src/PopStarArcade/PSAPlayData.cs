/*
 * Saves and restores an in-progress stage as one JSON document, under a key chosen by game type.
 * SaveData collects the stage number, the action log and five sub-strings built by the Make*
 * methods: JSON for score, mission and weather, and delimited text for the cell grid and max pop.
 * LoadData reverses them with the matching Parse* methods. Stage, score, max pop and mission are
 * restored on every successful load, but cells, weather and actions only when startGame is true.
 * All state is read from and written to the PSALogic, StageLogic, MissionManager and GameFXManager
 * singletons.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using NorneFen;
using NorneFen.GGame;
using NorneFen.Util;
using NorneFen.FX;

namespace PopStarArcade
{
public class PSAPlayData : MonoBehaviour
{
    /// <summary>
    /// Single games and other game types use separate save slots.
    /// </summary>
    public static string KEY_Play { get { return GameManager.instance.gameType == GameType.Single ? "PSAPlay" : "PSAPlaySNS"; } }

    protected virtual void Awake()
    {
    }

    public void ClearData()
    {
        // Overwrites with an empty string rather than deleting. HasSavedData and LoadData then
        // report no save, either through the validity check or the JSON parse.
        DataStorageManager.instance.SaveString(KEY_Play, string.Empty);
    }

    public bool HasSavedData()
    {
        DataStorageValue savedString = DataStorageManager.instance.LoadString(KEY_Play);
        if (!savedString.isValid) return false;

        var logDictionary = Json.Deserialize(savedString.parsed) as Dictionary<string, object>;
        if (logDictionary == null) return false;

        return true;
    }

    public void SaveData(bool localOnly)
    {
        // Saving happens only while a stage is initializing or playing. In any other status the
        // previous save is left as is.
        if (!StageLogic.instance) return;

        if (PSALogic.instance.status != NorneFen.GGame.GameLogicStatus.Playing &&
            PSALogic.instance.status != NorneFen.GGame.GameLogicStatus.Init)
            return;

        PerfTimer.Start("PlayData");
        PSALogic instance = PSALogic.instance;
        var saveDictionary = new Dictionary<string, object>();
        saveDictionary.Add("Stage", StageLogic.instance.stage);
        saveDictionary.Add("Score", MakeScoreString());
        saveDictionary.Add("Cells", MakeCellString());
        saveDictionary.Add("MaxPop", MakeMaxPopString());
        saveDictionary.Add("Mission", MakeMissionString());
        saveDictionary.Add("Weather", MakeWeatherString());
        // Actions are stored as a JSON list, not a string, which is why LoadData reads them back
        // as List<object>.
        saveDictionary.Add("Actions", GameAction.ToJson(instance.gameActions));

        PerfTimer.AddItem("MakeValue", "PlayData");
        // localOnly writes a private, local-only copy. Otherwise the storage manager's default
        // level and flags are used.
        if (localOnly)
            DataStorageManager.instance.SaveString(KEY_Play, Json.Serialize(saveDictionary), DataAccessLevel.Private, DataStorageFlags.Local);
        else
            DataStorageManager.instance.SaveString(KEY_Play, Json.Serialize(saveDictionary));
        PerfTimer.AddItem("SaveString", "PlayData");
        PerfTimer.Stop("PlayData");
    }

    public string MakeScoreString()
    {
        PSALogic instance = PSALogic.instance;
        var scoreDictionary = new Dictionary<string, object>();
        scoreDictionary.Add("score", instance.gameFactors.finalScore);
        scoreDictionary.Add("start", instance.gameFactors.startScore);

        for (int i = 0; i < instance.gameFactors.typedScores.Length; ++i)
        {
            // Each typed score is keyed by its PSAScoreType name, and ParseScore looks the same
            // names up.
            scoreDictionary.Add(((PSAScoreType)i).ToString(), instance.gameFactors.typedScores[i]);
        }

        return Json.Serialize(scoreDictionary);
    }

    /// <summary>
    /// Writes each cell in row-major order as "status:subStatus/type:starType", plus an optional
    /// "/extra", followed by "|". Because of that trailing separator, splitting yields
    /// rows*columns+1 pieces, which ParseCellString checks.
    /// </summary>
    public string MakeCellString()
    {
        PSALogic instance = PSALogic.instance;
        int rows = instance.gameGrid.rows;
        int columns = instance.gameGrid.columns;

        int[] starCount = new int[6];
        int popCount = 0;
        string result = string.Empty;
        for (int i = 0; i < rows; ++i)
        {
            for (int j = 0; j < columns; ++j)
            {
                PSACellInfo cellInfo = instance.gameGrid.GetCellInfo(i, j);
                if (cellInfo == null) continue;

                string temp;
                if (cellInfo.cellStatus == GameCellStatus.Pop)
                {
                    ++popCount;
                    // A popped cell is saved as a Normal star with subStatus -1, so it is restored
                    // as an ordinary star of the same type.
                    temp = ((int)GameCellStatus.Normal).ToString() + ":-1/" + ((int)GameCellType.Star).ToString() + ":" + cellInfo.starType.ToString();
                }
                else
                {
                    temp = cellInfo.cellStatusInt.ToString() + ":" + cellInfo.subStatus + "/" + cellInfo.cellTypeInt.ToString() + ":" + cellInfo.starType.ToString();
                }
                if (cellInfo.cellStatus == GameCellStatus.Normal && cellInfo.isStar)
                    starCount[cellInfo.starType]++;

                // Weather takes priority over the letter index for the single extra field.
                // Negative letter indexes write nothing.
                if (cellInfo.weather != WeatherEffect.None)
                {
                    temp += "/" + ((int)cellInfo.weather).ToString();
                }
                else if (cellInfo.letterIndex >= 0)
                {
                    temp += "/" + cellInfo.letterIndex.ToString();
                }
                temp += "|";
                result += temp;
            }
        }

        return result;
    }

    public string MakeMaxPopString()
    {
        // Format is "starType/count", which ParseMaxPop splits on '/'.
        return PSALogic.instance.maxPopStarType.ToString() + "/" + PSALogic.instance.maxPopCount.ToString();
    }

    public string MakeMissionString()
    {
        var missionDictionary = new Dictionary<string, object>();

        MissionData stageMission = MissionManager.instance.stageMission;
        missionDictionary.Add("type", stageMission.missionType.ToString());
        missionDictionary.Add("starType", stageMission.cellSubType);
        // Only the first mission level's progress and target are saved.
        missionDictionary.Add("accomCount", stageMission.missionLevels[0].accomCount);
        missionDictionary.Add("targetValue", stageMission.missionLevels[0].targetValue);

        return Json.Serialize(missionDictionary);
    }

    public string MakeWeatherString()
    {
        var weatherDictionary = new Dictionary<string, object>();

        int weatherScore = GameFXManager.instance.weatherScore;
        float leftTime = 0.0f;
        weatherDictionary.Add("type", PSALogic.instance.stageWeather.ToString());
        weatherDictionary.Add("duration", PSALogic.instance.weatherDuration);

        WeatherFX currentWeatherFX = GameFXManager.instance.currentWeatherFX;
        if (currentWeatherFX != null)
            leftTime = Mathf.Max(0.1f, currentWeatherFX.duration - currentWeatherFX.elapsedTime);

        weatherDictionary.Add("score", weatherScore);
        weatherDictionary.Add("left", leftTime);

        return Json.Serialize(weatherDictionary);
    }

    public bool LoadData(bool startGame)
    {
        PSALogic instance = PSALogic.instance;
        if (!instance) return false;
        DataStorageValue savedString = DataStorageManager.instance.LoadString(KEY_Play);
        if (!savedString.isValid) return false;

        var logDictionary = Json.Deserialize(savedString.parsed) as Dictionary<string, object>;
        if (logDictionary == null) return false;

        object stageObject, scoreObject, cellObject, maxPopObject, missionObject;
        // These five keys are required. Weather and Actions are optional and read only when
        // startGame is true.
        if (!logDictionary.TryGetValue("Stage", out stageObject) ||
            !logDictionary.TryGetValue("Score", out scoreObject) ||
            !logDictionary.TryGetValue("Cells", out cellObject) ||
            !logDictionary.TryGetValue("MaxPop", out maxPopObject) ||
            !logDictionary.TryGetValue("Mission", out missionObject))
            return false;

        // The deserialized number may not be an int, hence the conversion. The stage is assigned
        // before the later parses, so a failure after this point leaves it already changed.
        StageLogic.instance.stage = (int)System.Convert.ChangeType(stageObject, typeof(int));

        if (!ParseScore(scoreObject as string)) return false;

        if (!ParseMaxPop(maxPopObject as string)) return false;

        if (!ParseMission(missionObject as string)) return false;

        // With startGame false, the board, weather and action history are left untouched.
        if (startGame)
        {
            if (!ParseCellString(cellObject as string)) return false;

            object weatherObject;
            if (logDictionary.TryGetValue("Weather", out weatherObject))
                ParseWeather(weatherObject as string);

            object actionObject;
            if (logDictionary.TryGetValue("Actions", out actionObject))
                GameAction.FromJson(actionObject as List<object>, instance.gameActions);
        }

        return true;
    }

    public bool ParseScore(string scoreString)
    {
        PSALogic instance = PSALogic.instance;
        // Returns true without changes when no PSALogic exists, so LoadData does not fail on it.
        if (!instance) return true;

        Dictionary<string, object> scoreDictionary = Json.Deserialize(scoreString) as Dictionary<string, object>;

        int tempScore = 0;
        // The final score goes through SetScore, while the start score is assigned directly.
        if (Util.ParseInt(scoreDictionary, "score", ref tempScore))
            instance.gameFactors.SetScore(tempScore);

        int startScore = 0;
        if (Util.ParseInt(scoreDictionary, "start", ref startScore))
            instance.gameFactors.startScore = startScore;

        for (int i = 0; i < instance.gameFactors.typedScores.Length; ++i)
        {
            int typedScore = 0;
            if (Util.ParseInt(scoreDictionary, ((PSAScoreType)i).ToString(), ref typedScore))
                instance.gameFactors.typedScores[i] = typedScore;
        }

        return true;
    }

    public bool ParseCellString(string cellString)
    {
        PSALogic instance = PSALogic.instance;
        string[] cellStringList = cellString.Split('|');

        // The extra empty piece after the last '|' accounts for the -1. Any other piece count
        // rejects the whole grid.
        if (cellStringList.Length - 1 != instance.gameGrid.rows * instance.gameGrid.columns)
            return false;

        int rows = instance.gameGrid.rows;
        int columns = instance.gameGrid.columns;

        int[] starCount = new int[6];
        for (int i = 0; i < rows; ++i)
        {
            for (int j = 0; j < columns; ++j)
            {
                // Indexes pieces row-major, matching the write order of MakeCellString.
                string[] cellInfo = cellStringList[i * columns + j].Split('/');
                PSACellInfo cell = instance.gameGrid.GetCellInfo(i, j);

                if (cellInfo.Length > 0)
                {
                    string[] cellStatus = cellInfo[0].Split(':');
                    cell.cellStatus = (GameCellStatus)int.Parse(cellStatus[0]);
                    cell.subStatus = int.Parse(cellStatus[1]);
                }
                if (cellInfo.Length > 1)
                {
                    string[] cellType = cellInfo[1].Split(':');
                    cell.cellType = (GameCellType)int.Parse(cellType[0]);
                    cell.starType = int.Parse(cellType[1]);
                }
                if (cellInfo.Length > 2)
                {
                    // The extra value is interpreted by the cell type just parsed, and it is
                    // ignored for types other than Weather and Letter.
                    int extraValue = int.Parse(cellInfo[2]);
                    if (cell.cellType == GameCellType.Weather)
                    {
                        cell.weather = (WeatherEffect)extraValue;
                    }
                    else if (cell.cellType == GameCellType.Letter)
                    {
                        cell.letterIndex = extraValue;
                    }
                }

                if (cell.cellStatus == GameCellStatus.Normal && cell.isStar)
                    starCount[cell.starType]++;

                // Weather cells set the stage weather, so the last one in row-major order wins
                // until ParseWeather reads "type".
                if (cell.cellType == GameCellType.Weather)
                    PSALogic.instance.stageWeather = cell.weather;
            }
        }

        return true;
    }

    public bool ParseMaxPop(string maxPopString)
    {
        string[] temp = maxPopString.Split('/');
        // Both halves of "starType/count" must be present. Otherwise the load fails before
        // anything is assigned.
        if (temp.Length < 2) return false;

        PSALogic.instance.maxPopStarType = int.Parse(temp[0]);
        PSALogic.instance.maxPopCount = int.Parse(temp[1]);

        return true;
    }

    public bool ParseMission(string missionString)
    {
        var missionDictionary = Json.Deserialize(missionString) as Dictionary<string, object>;

        MissionData stageMission = MissionManager.instance.stageMission;
        // Validate runs before missionLevels[0] is written below.
        stageMission.Validate();
        Util.ParseEnum<MissionType>(missionDictionary, "type", ref stageMission.missionType);
        Util.ParseInt(missionDictionary, "starType", ref stageMission.cellSubType);
        int accomCount = 0;
        if (Util.ParseInt(missionDictionary, "accomCount", ref accomCount))
            stageMission.missionLevels[0].accomCount = accomCount;
        Util.ParseFloat(missionDictionary, "targetValue", ref stageMission.missionLevels[0].targetValue);

        return true;
    }

    public bool ParseWeather(string weatherString)
    {
        var weatherDictionary = Json.Deserialize(weatherString) as Dictionary<string, object>;

        Util.ParseEnum<WeatherEffect>(weatherDictionary, "type", ref PSALogic.instance.stageWeather);
        int weatherScore = 0;
        if (Util.ParseInt(weatherDictionary, "score", ref weatherScore))
            GameFXManager.instance.weatherScore = weatherScore;
        Util.ParseFloat(weatherDictionary, "duration", ref PSALogic.instance.weatherDuration);

        float leftTime = 0.0f;
        // Weather is restarted only when a positive remaining time was saved.
        if (Util.ParseFloat(weatherDictionary, "left", ref leftTime) && leftTime > 0.0f)
            GameFXManager.instance.PlayWeather(PSALogic.instance.stageWeather, leftTime, true);

        return true;
    }
}
}
