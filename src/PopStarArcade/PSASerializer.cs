/*
 * Holds per-stage target scores and star-type limits, and throttles autosaves. AutoSave saves at
 * once unless the last save was within minAutoSaveDelay, in which case it marks a pending save.
 * Update later writes that pending save once the delay has passed, while play is running and not
 * paused. OnSavedGame resets both the timer and the pending flag.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PopStarArcade
{
[System.Serializable]
public class StageSetting
{
    public int targetScore;
    public int maxStarTypes = 5;
}

public class PSASerializer : NorneFen.GGame.GameSerializer
{
    public const string USER = "User";
    public float minAutoSaveDelay = 30.0f;

    public int targetScoreDelta = 8000;
    public int defaultStartTypes = 5;

    public List<StageSetting> stageSettings = new List<StageSetting>();

    float mLastSavedTime;
    bool mHasAutoSave;

    /// <summary>
    /// Stages past the list reuse the last target and grow it by targetScoreDelta per extra stage.
    /// With 3 settings, a last target of 20000 and stage 5, the target is 20000 + 3*8000 = 44000,
    /// and defaultStartTypes replaces that setting's star count.
    /// </summary>
    public bool LoadStage(int stage)
    {
        StageSetting setting;
        if (stage >= stageSettings.Count)
        {
            setting = stageSettings[stageSettings.Count - 1];
            PSALogic.instance.gameFactors.targetScore = setting.targetScore + (stage - stageSettings.Count + 1) * targetScoreDelta;
            PSALogic.instance.maxStarTypes = defaultStartTypes;
            return true;
        }

        setting = stageSettings[stage];
        PSALogic.instance.gameFactors.targetScore = setting.targetScore;
        PSALogic.instance.maxStarTypes = setting.maxStarTypes;

        return true;
    }

    public void AutoSave()
    {
        // mLastSavedTime starts at 0, so the first call after minAutoSaveDelay seconds of game
        // time saves immediately.
        if (mLastSavedTime + minAutoSaveDelay > Time.time)
        {
            mHasAutoSave = true;
            return;
        }

        SaveGame();
    }

    protected override void OnSavedGame()
    {
        base.OnSavedGame();

        // Clears the grid's cellInfoValues after every completed save.
        PSALogic.instance.gameGrid.cellInfoValues = string.Empty;

        mLastSavedTime = Time.time;
        mHasAutoSave = false;
    }

    protected virtual void Update()
    {
        if (PSALogic.instance.gameGrid.paused ||
            PSALogic.instance.status != NorneFen.GGame.GameLogicStatus.Playing)
            return;

        // A pending save waits until play resumes and the full delay since the last save has
        // passed.
        if (!mHasAutoSave || mLastSavedTime + minAutoSaveDelay > Time.time)
            return;

        SaveGame();
    }
}
}
