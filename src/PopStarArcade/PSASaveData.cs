/*
 * Keeps a small save of just the stage number and score under a fixed key. SaveData writes them as
 * JSON, and LoadData applies them only when both keys are present.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using NorneFen;
using NorneFen.GGame;
using NorneFen.FX;

namespace PopStarArcade
{
public class PSASaveData : MonoBehaviour
{
    public const string KEY_Save = "PSASave";

    protected virtual void Awake()
    {
    }

    public void ClearData()
    {
        // Writes an empty string instead of deleting, so HasSavedData and LoadData then report no
        // save.
        DataStorageManager.instance.SaveString(KEY_Save, string.Empty);
    }

    public bool HasSavedData()
    {
        DataStorageValue savedString = DataStorageManager.instance.LoadString(KEY_Save);
        if (!savedString.isValid) return false;

        var logDictionary = Json.Deserialize(savedString.parsed) as Dictionary<string, object>;
        if (logDictionary == null) return false;

        return true;
    }

    public void SaveData()
    {
        PSALogic instance = PSALogic.instance;
        var saveDictionary = new Dictionary<string, object>();
        saveDictionary.Add("Stage", StageLogic.instance.stage);
        // Saves gameFactors.score, which LoadData feeds back through SetScore.
        saveDictionary.Add("Score", instance.gameFactors.score);
        DataStorageManager.instance.SaveString(KEY_Save, MiniJSON.Json.Serialize(saveDictionary));
    }

    public bool LoadData()
    {
        PSALogic instance = PSALogic.instance;
        if (!instance) return false;
        DataStorageValue savedString = DataStorageManager.instance.LoadString(KEY_Save);
        if (!savedString.isValid) return false;

        var logDictionary = Json.Deserialize(savedString.parsed) as Dictionary<string, object>;
        if (logDictionary == null) return false;

        object stageObject, scoreObject;
        if (!logDictionary.TryGetValue("Stage", out stageObject) ||
            !logDictionary.TryGetValue("Score", out scoreObject))
            return false;

        // Deserialized numbers are converted to int. The stage is set before the score, and
        // neither is touched if a key is missing.
        StageLogic.instance.stage = (int)System.Convert.ChangeType(stageObject, typeof(int));
        instance.gameFactors.SetScore((int)System.Convert.ChangeType(scoreObject, typeof(int)));

        return true;
    }
}
}
