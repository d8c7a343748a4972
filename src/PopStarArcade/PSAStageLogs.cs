/*
 * Records end-of-stage statistics and keeps a rolling history of them. PSAStageLog.EndStage
 * snapshots values from the game singletons, and MakeJson and ParseJson convert one log to and
 * from a dictionary. PSAStageLogs.EndStage adds a log only for a stage sequence newer than the
 * last one stored, trims the list to maxStageLogs and saves it to default storage. LoadLogs
 * rebuilds the list from the stored JSON array.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using NorneFen;

namespace PopStarArcade
{
public class PSAStageLog
{
    public int stageSeq;
    public int score;
    public int maxPops;
    public int weatherScore;
    public float weatherTime;
    public int missionScore;
    public int rests;

    /// <summary>
    /// Leaves every field unchanged when no PSALogic exists.
    /// </summary>
    public void EndStage()
    {
        if (!PSALogic.instance)
            return;

        stageSeq = PSADataManager.instance.gameData.stageSeq;
        score = PSALogic.instance.gameFactors.stageScore;
        maxPops = PSALogic.instance.maxPopCount;
        weatherScore = GameFXManager.instance.weatherScore;
        weatherTime = GameFXManager.instance.weatherDuration;
        // Mission score counts only when the stage mission was cleared. Otherwise it is 0.
        missionScore = (MissionManager.instance.stageMissionCleared) ?
            MissionManager.instance.stageMission.score : 0;
        rests = PSALogic.instance.restCellCount;
    }

    public Dictionary<string, object> MakeJson()
    {
        var logDictionary = new Dictionary<string, object>();
        logDictionary.Add("stageSeq", stageSeq);
        logDictionary.Add("score", score);
        logDictionary.Add("maxPops", maxPops);
        logDictionary.Add("weatherScore", weatherScore);
        logDictionary.Add("weatherTime", weatherTime);
        logDictionary.Add("missionScore", missionScore);
        logDictionary.Add("rests", rests);
        return logDictionary;
    }

    public void ParseJson(Dictionary<string, object> logDict)
    {
        Util.ParseInt(logDict, "stageSeq", ref stageSeq);
        Util.ParseInt(logDict, "score", ref score);
        Util.ParseInt(logDict, "maxPops", ref maxPops);
        Util.ParseInt(logDict, "weatherScore", ref weatherScore);
        Util.ParseFloat(logDict, "weatherTime", ref weatherTime);
        Util.ParseInt(logDict, "missionScore", ref missionScore);
        Util.ParseInt(logDict, "rests", ref rests);
    }
}

[System.Serializable]
public class PSAStageLogs
{
    public const string KEY_StageLogs = "PSAStageLogs";

    public int maxStageLogs = 5;
    public List<PSAStageLog> stageLogs = new List<PSAStageLog>();

    public void EndStage()
    {
        int stageSeq = PSADataManager.instance.gameData.stageSeq;

        // Skips a stage whose sequence is not newer than the last stored one, so repeated calls
        // for the same stage add a single log.
        if (stageLogs.Count > 0 && stageLogs[stageLogs.Count - 1].stageSeq >= stageSeq)
        {
            return;
        }

        PSAStageLog log = new PSAStageLog();
        log.EndStage();
        stageLogs.Add(log);

        // Drops the oldest logs first. With a limit of 5, adding a sixth removes the first.
        while (stageLogs.Count > maxStageLogs)
            stageLogs.RemoveAt(0);

        SaveLogs(true);
    }

    public void SaveLogs(bool toServer)
    {
        var logList = new List<object>();
        foreach (PSAStageLog log in stageLogs)
        {
            logList.Add(log.MakeJson());
        }

        // With toServer false the logs are written as private and local-only. Otherwise the
        // storage manager's defaults apply.
        if (!toServer)
            NorneFen.ManagerBase<NorneFen.DataStorageManager>.instance.SaveString(KEY_StageLogs, Json.Serialize(logList), NorneFen.DataAccessLevel.Private, NorneFen.DataStorageFlags.Local);
        else
            NorneFen.ManagerBase<NorneFen.DataStorageManager>.instance.SaveString(KEY_StageLogs, Json.Serialize(logList));
    }

    public void LoadLogs()
    {
        // Clears first, so a missing or unparsable save leaves an empty history.
        stageLogs.Clear();

        NorneFen.DataStorageValue savedString = NorneFen.ManagerBase<NorneFen.DataStorageManager>.instance.LoadString(KEY_StageLogs);
        if (savedString.isValid)
        {
            var logList = Json.Deserialize(savedString.parsed) as List<object>;
            if (logList == null) return;

            // Each array element is cast to a dictionary and parsed into a fresh log, keeping the
            // stored order.
            foreach (Dictionary<string, object> logDict in logList)
            {
                PSAStageLog log = new PSAStageLog();
                log.ParseJson(logDict);
                stageLogs.Add(log);
            }
        }
    }
}
}
