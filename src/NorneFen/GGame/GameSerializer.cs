/*
 * Loads stage definitions from Resources files under stageFilePath and keeps a single save slot in
 * DataStorageManager under saveGameKey. A stage is read either into this serializer through the
 * "Stage" section or into a detached string dictionary. SaveGame and LoadGame both use the "Play"
 * section, and LoadGame empties the stored slot before applying it, so each save is restored once.
 */
using System;
using System.Collections.Generic;

using NorneFen.Util;

namespace NorneFen.GGame
{
    public class GameSerializer : DataSerializer
    {
        /// <summary>
        /// Resource folder name; GetFilePath("Level1") gives "Stages/Level1".
        /// </summary>
        public string stageFilePath = "Stages";
        [NonSerialized]
        public string loadedStage = null;

        [NonSerialized]
        public Dictionary<string, string> stageConfigurations = new Dictionary<string, string>();

        /// <summary>
        /// Static, so every instance reads and writes the same slot, and changing the key moves all
        /// save lookups.
        /// </summary>
        public static string saveGameKey = "GameName/SaveGame";

        public static bool HasSaveGame()
        {
            return ManagerBase<DataStorageManager>.instance.LoadString(saveGameKey).isValid;
        }

        public virtual string GetFilePath(string stage)
        {
            return stageFilePath + "/" + stage;
        }

        public bool LoadStage(string stage)
        {
            var filePath = GetFilePath(stage);
            loadedStage = stage;

            return SerializeFromFile(filePath, "Stage");
        }

        public string[] GetAllStages()
        {
            var allStages = new List<string>();
            var values = UnityEngine.Resources.LoadAll(stageFilePath);
            // The foreach casts each loaded asset to TextAsset, so the folder must hold text
            // assets only; any other asset type throws InvalidCastException.
            foreach(UnityEngine.TextAsset it in values)
            {
                if(it != null) allStages.Add(it.name);
            }

            return allStages.ToArray();
        }

        public System.Collections.Generic.Dictionary<string, string> LoadStageToDict(string stage)
        {
            loadedStage = stage;
            var filePath = GetFilePath(stage);
            var stageDict = DataSerializer.FileToDict(filePath);
            // A missing or unreadable file gives an empty dictionary rather than null.
            if(stageDict == null)
                return new System.Collections.Generic.Dictionary<string, string>();

            // A new dictionary is returned, so callers can change it without altering the one
            // FileToDict produced.
            return new System.Collections.Generic.Dictionary<string, string>(stageDict);
        }

        public void StageToDefault()
        {
            stageConfigurations = new Dictionary<string, string>();
        }

        public void ClearSaveGame()
        {
            ManagerBase<DataStorageManager>.instance.SaveString(saveGameKey, string.Empty);
        }

        public void SaveGame()
        {
            PerfTimer.Start("GameSerializer.SaveGame");

            var save = SerializeToString("Play");
            PerfTimer.AddItem("SerializeToString", "GameSerializer.SaveGame");
            ManagerBase<DataStorageManager>.instance.SaveString(saveGameKey, save);
            // OnSavedGame runs inside the span recorded as "SaveString", so its time is counted
            // there.
            OnSavedGame();
            PerfTimer.AddItem("SaveString", "GameSerializer.SaveGame");

            PerfTimer.Stop("GameSerializer.SaveGame");
        }

        protected virtual void OnSavedGame()
        {
        }

        public void LoadGame()
        {
            var save = ManagerBase<DataStorageManager>.instance.LoadString(saveGameKey).parsed;
	        // The slot is emptied before the data is applied, which is why the same save cannot be
	        // loaded twice.
	        ClearSaveGame();

	        SerializeFromString(save, "Play");
        }

    }

}
