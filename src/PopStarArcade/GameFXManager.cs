/*
 * Plays the sound and visual feedback of a stage: cell pops, pop-size effects, weather, mission
 * and stage clears, the clear-bonus count-up, letter completion and achievement alerts. Handlers
 * registered in Awake and status callbacks hooked in Start each start a coroutine. The longer
 * coroutines raise PSALogic.instance.waitGameEnd on entry and lower it on exit, so other code can
 * tell that effects are still pending. Achievements reported by MissionManager go into a queue,
 * and the loop started in Start shows them one at a time. Weather runs in three steps: PlayWeather
 * starts it, StopWeather shortens it, and PlayWeatherScore pays out its score.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using NorneFen;
using NorneFen.FX;
using NorneFen.UI;
using NorneFen.GGame;
using NorneFen.Network;

namespace PopStarArcade
{
	public class GameFXManager : FXManager
	{
		/// <summary>
		/// Points at whichever instance ran Awake most recently.
		/// </summary>
		public static GameFXManager instance { get { return mInstance; } }
		private static GameFXManager mInstance;
		
		/// <summary>
		/// Indexed by (int)weather - 1, the same index that weatherSpriteNames uses.
		/// </summary>
		public GameFX[] weatherUiFx = new GameFX[0];
		public string[] weatherSpriteNames = new string[] { "Icon_Rain", "Icon_Snow" };
		public UIPanel fxPanelTopmost;
		public UIPanel fxPanelCell;
		public UIPanel fxPanelBG;
		public TweenColor flashScreen;
		public GameFX defaultWeather = new GameFX();
		public PopFX[] cellPopFX = new PopFX[0];
		public CellEventFX[] cellEventFX = new CellEventFX[0];
		
		public WeatherEffect weather { get { return mWeather; } }
		protected WeatherEffect mWeather;
		
		public WeatherFX[] weatherFXs = new WeatherFX[0];
		public GameObject weatherScoreObject;
		public UISprite spriteWeather;
		public UILabel labelWeather;
		public GameCellScore weatherScoreFX;
		public UIGauge weatherGauge;
		
		public GameFX2 missionClearFX = new GameFX2();
		public GameCellScore missionScoreFX;
		public UIAchievementAlert achievementAlert;
		
		public GameFX achievementFX = new GameFX();
		
		public GameFX2 allClearFX = new GameFX2();
		public GameCellScore allClearScore;
		
		public GameFX cellBonusFX = new GameFX();
		public AudioClip audioBonus;
		public GameCellScore bonusScoreFX;
		/// <summary>
		/// Used by ProcessBonusScore: bonusRate is the share of the remaining bonus added per
		/// second, and minBonusRate is the fewest points added per second.
		/// </summary>
		public float bonusRate = 2.4f;
		public float minBonusRate = 3f;
		
		public GameFX stageSuccessFX = new GameFX();
		public GameFX2 stageClearFX = new GameFX2();
		
		public float stageMissionDelay = 1f;
		public float achievementDelay = 1f;

		public UIFlyTo flyTo;
		
		public GameFX letterFX = new GameFX();
		public ParticleSystem letterCoinFX;
		
		public UIItemInventory inventory;
		public Transform letterItemTarget;
		public Vector3 letterPunchAmount = new Vector3(0, 0.5f, 0);
		public float letterPunchTime = 0.5f;
		public float letterPunchDelay = 0.1f;
		
		/// <summary>
		/// The setter refreshes the label with group separators, so 12345 shows as "12,345" in a
		/// culture that uses commas.
		/// </summary>
		public int weatherScore
		{
			get { return mWeatherScore; }
			set {
				mWeatherScore = value;
				if (labelWeather)
					labelWeather.text = mWeatherScore.ToString("N0");
			}
		}
		
		public float weatherDuration { get { return mWeatherDuration; } }
		
		public WeatherFX currentWeatherFX																					{ get { return mCurrentWeatherFX; } }
		
		/// <summary>
		/// The pop-size effect now playing; it is stopped when a newer one starts.
		/// </summary>
		protected CellEventFX mCurrentFX = null;
		private int mWeatherScore = 0;
		/// <summary>
		/// The part of weatherScore already added to the game score. It is reset with weatherScore
		/// at stage intro.
		/// </summary>
		private int mPaidWeatherScore = 0;
		private float mWeatherDuration = 0;
		/// <summary>
		/// True while ProcessWeatherScore runs; StopWeather does nothing during that time.
		/// </summary>
		private bool mProcessingWeatherScore = false;
		private WeatherFX mCurrentWeatherFX = null;
		/// <summary>
		/// Whether the stage-clear effect has been shown. ProcessClearStage keeps it in step with
		/// gameFactors.scoreGoaled.
		/// </summary>
		private bool mSucceeded = false;
		/// <summary>
		/// Keeps missionClearFX from playing a second time in the same stage.
		/// </summary>
		private bool mMissionCleared = false;
		private List<MissionData> mAchievements = new List<MissionData>();
		
		protected override void Awake()
		{
			base.Awake();
			mInstance = this;
			
			// OnDestroy unregisters the same six handlers.
			ManagerBase<EventManagerBase<EventType>>.instance.RegisterHandler(EventType.Stage_Intro, OnStageIntro);
			
			ManagerBase<EventManagerBase<EventType>>.instance.RegisterHandler(EventType.Game_CellPop, OnCellPop);
			ManagerBase<EventManagerBase<EventType>>.instance.RegisterHandler(EventType.Game_PopCells, OnPopCells);
			ManagerBase<EventManagerBase<EventType>>.instance.RegisterHandler(EventType.Game_CellBonus, OnCellBonus);
			ManagerBase<EventManagerBase<EventType>>.instance.RegisterHandler(EventType.Game_UndoFinished, OnUndoFinished);
			ManagerBase<EventManagerBase<EventType>>.instance.RegisterHandler(EventType.Bonus_Score, OnBonusScore);

			// The alert is only a template that ProcessAchievement clones, so it stays hidden. The
			// weather panel stays hidden until a weather starts.
			if (weatherScoreObject)
				weatherScoreObject.SetActive(false);
			if (achievementAlert)
				achievementAlert.gameObject.SetActive(false);
		}
		
		protected virtual void Start()
		{
			PlayDefaultWeather();
			
			// These hooks are made in Start rather than Awake, so PSALogic and StageLogic must
			// exist by the time Start runs.
			PSALogic.instance.onChangeStatus.Add(OnChangeStatus);
			PSALogic.instance.gameFactors.onScoreGoaled.Add(OnScoreGoal);
			StageLogic.instance.onChangeStatus.Add(OnChangeStageStatus);
			
			// A single endless loop that lives as long as this component.
			StartCoroutine(ProcessAchievement());
		}
		
		protected virtual void OnDestroy()
		{
			// Each owner is checked before removal, so the order in which objects are destroyed at
			// teardown does not matter here.
			if (ManagerBase<EventManagerBase<EventType>>.instance) {
				ManagerBase<EventManagerBase<EventType>>.instance.UnregisterHandler(EventType.Stage_Intro, OnStageIntro);
				
				ManagerBase<EventManagerBase<EventType>>.instance.UnregisterHandler(EventType.Game_CellPop, OnCellPop);
				ManagerBase<EventManagerBase<EventType>>.instance.UnregisterHandler(EventType.Game_PopCells, OnPopCells);
				ManagerBase<EventManagerBase<EventType>>.instance.UnregisterHandler(EventType.Game_CellBonus, OnCellBonus);
				ManagerBase<EventManagerBase<EventType>>.instance.UnregisterHandler(EventType.Game_UndoFinished, OnUndoFinished);
				ManagerBase<EventManagerBase<EventType>>.instance.UnregisterHandler(EventType.Bonus_Score, OnBonusScore);
			}
			
			if (PSALogic.instance) {
				PSALogic.instance.onChangeStatus.Remove(OnChangeStatus);
				
				if (PSALogic.instance.gameFactors)
					PSALogic.instance.gameFactors.onScoreGoaled.Remove(OnScoreGoal);
			}
			
			if (StageLogic.instance)
				StageLogic.instance.onChangeStatus.Remove(OnChangeStageStatus);
		}
		
		protected virtual void Update()
		{
			if (inventory)
				inventory.UpdateCursor();
		}
		
		public void AddAchievement(MissionData achievement)
		{
			mAchievements.Add(achievement);
		}
		
		public void AddAchievement(List<MissionData> achievements)
		{
			mAchievements.AddRange(achievements);
		}
		
		/// <summary>
		/// Works first in, first out. Each alert clone stays up for clone.duration and is then
		/// returned to the cache with its hide time, and only after that is the next one taken.
		/// Without an alert template, queued items are dropped without waiting a frame.
		/// </summary>
		public IEnumerator ProcessAchievement()
		{
			while (true) {
				if (mAchievements.Count > 0) {
					MissionData achievement = mAchievements[0];
					mAchievements.RemoveAt(0);
					
					if (achievementAlert) {
						UIAchievementAlert clone = ManagerBase<ObjectCacheManager>.instance.Instantiate(achievementAlert);
						clone.achievement = achievement;
						clone.gameObject.SetActive(true);
						
						yield return new WaitForSeconds(clone.duration);
						
						ManagerBase<ObjectCacheManager>.instance.Return(clone.gameObject, clone.hideDuration);
					}
				}
				else {
					yield return null;
				}
			}
		}
		
		private void OnScoreGoal()
		{
			// Plays the clear effect only when nothing is pending: no wait holds, no popping and
			// no flying score labels. Otherwise ProcessCellChanged runs the check later with force
			// set.
			if (PSALogic.instance.waitGameEnd == 0 && !PSALogic.instance.isPopping && GameCellScore.instanceCount == 0 && PSALogic.instance.status == GameLogicStatus.Playing)
				StartCoroutine(ProcessClearStage(false));
		}
		
		/// <summary>
		/// Acts only when mSucceeded differs from scoreGoaled. When the goal has just been reached,
		/// the effect plays and the coroutine waits its pendingDelay. When the flag is set but the
		/// goal has been lost, for example after an undo drops the score below the target, only the
		/// flag is cleared.
		/// </summary>
		public IEnumerator ProcessClearStage(bool force)
		{
			if (!force && PSALogic.instance.waitGameEnd != 0)
				yield break;
			
			if (!PSALogic.instance || mSucceeded == PSALogic.instance.gameFactors.scoreGoaled)
				yield break;
			
			if (mSucceeded) {
				mSucceeded = false;
			}
			else if (!mSucceeded && stageClearFX != null) {
				mSucceeded = true;
				
				stageClearFX.Play(this);
				yield return new WaitForSeconds(stageClearFX.pendingDelay);
			}
		}
		
		public void PlayDefaultWeather()
		{
			// Marks no weather as active, which is the state every stage starts in.
			mWeather = WeatherEffect.None;
			defaultWeather.Play(this);
		}
		
		public void StopWeather()
		{
			// Ignored during payout so that the current weather's state is not changed while its
			// score is being counted.
			if (mProcessingWeatherScore)
				return;
			
			if (mCurrentWeatherFX != null)
				mCurrentWeatherFX.duration = 0;
		}
		
		public void PlayWeatherScore()
		{
			StartCoroutine(ProcessWeatherScore());
		}
		
		private IEnumerator ProcessWeatherScore()
		{
			Logger.Log("GameFXManager.ProcessWeatherScore()");
			// The raised waitGameEnd makes the stage end wait until the weather score has been
			// paid.
			mProcessingWeatherScore = true;
			++PSALogic.instance.waitGameEnd;
			
			if (weatherGauge) {
				float scorePerSecond = mCurrentWeatherFX != null ? mCurrentWeatherFX.scorePerSecond : 0;
				float floatValue = 0;
				
				// Drains the gauge at 10 units per second while adding score at ten times
				// scorePerSecond. Fractions carry over in floatValue: with scorePerSecond 30 and a
				// frame of 0.016 s, 4.8 accumulates, 4 points are added and 0.8 is kept.
				weatherGauge.deltaPerSecond = -10f;
				
				while (weatherGauge.value > 0) {
					yield return null;
					
					floatValue += scorePerSecond * Time.deltaTime * 10.0f;
					int intValue = Mathf.FloorToInt(floatValue);
					weatherScore += intValue;
					floatValue -= intValue;
				}

				// Puts the gauge back to its normal drain of 1 per second.
				weatherGauge.deltaPerSecond = -1;
			}
			
			// Waits for the weather effect to finish, but never longer than about eight seconds.
			float waitTime = 0;
			while (mCurrentWeatherFX != null && mCurrentWeatherFX.isAlive) {
				yield return null;
				if ((waitTime += Time.deltaTime) > 8)
					break;
			}
			
			while (UIWeatherScore.playingInstances > 0)
				yield return null;
			
			mCurrentWeatherFX = null;
			
			// weatherScore is the stage's total; only the part that no earlier weather paid is added.
			int unpaidScore = weatherScore - mPaidWeatherScore;
			mPaidWeatherScore = weatherScore;
			// For example, if an earlier weather paid 300 and the total is now 500, 200 is added.
			// With a score prefab, play data is saved and a flying score starts at the weather
			// label, and the coroutine waits for its flight plus 0.1 s.
			if (unpaidScore > 0) {
				if (weatherScoreFX) {
					PSALogic.instance.gameFactors.AddScore(unpaidScore, PSAScoreType.Weather, true);
					ManagerBase<PSADataManager>.instance.playData.SaveData(true);
					
					GameCellScore score = ManagerBase<ObjectCacheManager>.instance.Instantiate(weatherScoreFX, weatherScoreObject.transform.parent, false);
					score.transform.position = labelWeather.transform.position;
					score.score = unpaidScore;
					score.gameObject.SetActive(true);
					
					yield return new WaitForSeconds(score.moveTime + 0.1f);
				}
				else {
					PSALogic.instance.gameFactors.AddScore(unpaidScore, PSAScoreType.Weather, false);
				}
			}
			
			// The hold is released before the two-second pause and the fade-out, so the stage end
			// does not wait on this UI cleanup.
			--PSALogic.instance.waitGameEnd;
			
			yield return new WaitForSeconds(2);
			
			foreach (GameFX fx in weatherUiFx)
				fx.Stop();
			
			if (weatherScoreObject)
			{
				UIWidget weatherWidget = weatherScoreObject.GetComponent<UIWidget>();
				if (weatherWidget)
				{
					// Fades the panel from alpha 1 to 0 over one second, then resets alpha to 1
					// before hiding it so that its next opening shows fully.
					waitTime = 0;
					
					while (waitTime < 1f)
					{
						yield return null;
						waitTime += Time.deltaTime;
						
						weatherWidget.alpha = 1 - waitTime / 1f;
					}
				}
				
				if (weatherWidget)
					weatherWidget.alpha = 1;
				weatherScoreObject.SetActive(false);
			}
			
			List<MissionData> achievements = new List<MissionData>();
			// MissionManager fills the list; the achievements are queued only when it returns
			// true.
			if (ManagerBase<MissionManager>.instance.StopWeather(achievements))
				AddAchievement(achievements);
			
			mProcessingWeatherScore = false;
		}
		
		public void OpenWeatherScore(WeatherEffect weather)
		{
			// Resets the gauge to 0 after showing the sprite and UI effect for this weather.
			int weatherIndex = (int)weather - 1;
			if (spriteWeather)
				spriteWeather.spriteName = weatherSpriteNames[weatherIndex];
			
			if (weatherIndex < weatherUiFx.Length)
				weatherUiFx[weatherIndex].Play(this);
			
			if (weatherScoreObject)
				weatherScoreObject.SetActive(true);
			
			if (weatherGauge)
				weatherGauge.value = 0f;
		}
		
		public void PlayWeather(WeatherEffect weather, float duration, bool resume)
		{
			// Uses the first WeatherFX whose weather matches; if none matches, nothing changes.
			// The gauge starts at the full duration. A resumed weather skips StartWeather so that
			// it does not count as a new weather for missions.
			foreach (WeatherFX fx in weatherFXs) {
				if (fx.weather == weather) {
					mCurrentWeatherFX = fx;
					
					defaultWeather.Stop();
					
					mWeather = weather;
					mWeatherDuration = duration;
					
					int weatherIndex = (int)weather - 1;
					
					if (weatherScoreObject)
						weatherScoreObject.SetActive(true);
					
					if (spriteWeather)
						spriteWeather.spriteName = weatherSpriteNames[weatherIndex];
					
					if (weatherIndex < weatherUiFx.Length && !weatherUiFx[weatherIndex].isPlaying)
						weatherUiFx[weatherIndex].Play(this);
					
					fx.duration = duration;
					fx.Play(this);
					
					if (weatherGauge)
						weatherGauge.value = duration;
					
					List<MissionData> achievements = new List<MissionData>();
					if (!resume && ManagerBase<MissionManager>.instance.StartWeather(achievements))
						AddAchievement(achievements);
					
					break;
				}
			}
		}
		
		public void PlayAllClear()
		{
			StartCoroutine(ProcessAllClear());
		}
		
		public IEnumerator ProcessAllClear()
		{
			// Plays the effect, holds it for pendingDelay, then stops it.
			allClearFX.Play(this);
			
			yield return new WaitForSeconds(allClearFX.pendingDelay);
			
			allClearFX.Stop();
		}
		
		public void FlashScreen(float duration)
		{
			if (flashScreen) {
				// Sets the flash length and restarts the tween from its first frame.
				flashScreen.duration = duration;
				flashScreen.ResetToBeginning();
				
				flashScreen.enabled = true;
			}
		}
		
		private void OnCellBonus(EventType eventType, object arg)
		{
			PSACell psaCell = arg as PSACell;
			
			// Parents the bonus effect under the popped cell so it appears at the cell.
			cellBonusFX.parent = psaCell.transform;
			cellBonusFX.Play(this);
		}
		
		private void OnUndoFinished(EventType eventType, object arg)
		{
			// Stops the clear effect once an undo has put the score back under the target.
			// mSucceeded is cleared on the next forced ProcessClearStage.
			if (PSALogic.instance.gameFactors.targetScore > PSALogic.instance.gameFactors.score)
				stageClearFX.Stop();
		}
		
		private void OnStageIntro(EventType eventType, object arg)
		{
			// Resets all per-stage state so the previous stage's weather score and clear effects
			// do not carry over.
			mMissionCleared = false;
			
			weatherScore = 0;
			mPaidWeatherScore = 0;
			mWeatherDuration = 0;
			
			stageClearFX.Stop();
			missionClearFX.Stop();
		}
		
		private void OnCellPop(EventType eventType, object arg)
		{
			PSACell cell = arg as PSACell;
			if (!cell)
				return;
			
			PSACellInfo cellInfo = cell.cellInfo;
			
			// A weather that affected the cell takes priority over the cell's own weather.
			if (cellInfo.affectedWeather != WeatherEffect.None)
				PlayCellPop(cellInfo.starType, cellInfo.popNumber, cellInfo.affectedWeather, cell.transform);
			else
				PlayCellPop(cellInfo.starType, cellInfo.popNumber, cellInfo.weather, cell.transform);
		}
		
		public void PlayCellPop(int starType, int popNumber, WeatherEffect weather, Transform parent)
		{
			PopFX selectedFX = null;
			
			// Picks the entry with the largest popNumber that does not exceed the pop's number;
			// with equal numbers the first entry is kept. Volume and pitch then grow per extra
			// pop. With entries 1, 5 and 10, a popNumber of 7 uses entry 5 with delta 2, so its
			// volume is volume + 2 × deltaVolume.
			foreach (PopFX fx in cellPopFX) {
				if (fx.popNumber > popNumber)
					continue;
				if (selectedFX == null || selectedFX.popNumber < fx.popNumber)
					selectedFX = fx;
			}
			
			if (selectedFX == null)
				return;
			
			int delta = popNumber - selectedFX.popNumber;
			
			selectedFX.parent = parent;
			
			selectedFX.Play(this
			                , starType
			                , weather
			                , selectedFX.volume + selectedFX.deltaVolume * delta
			                , selectedFX.pitch + selectedFX.deltaPitch * delta
			                );
		}
		
		public void PostCellChanged()
		{
			StartCoroutine(ProcessCellChanged());
		}
		
		private IEnumerator ProcessCellChanged()
		{
			// Mission checks and the forced clear check run inside one coroutine. Nested steps are
			// driven with MoveNext, so the waitGameEnd hold covers them all.
			++PSALogic.instance.waitGameEnd;
			
			// A mission that clears now plays the full sequence. A mission cleared earlier whose
			// effect has not yet played only shows the effect.
			if (ManagerBase<MissionManager>.instance.CheckStageMissionClear()) {
				IEnumerator missionEnum = ProcessMissionAccomplished(true);
				while (missionEnum.MoveNext())
					yield return missionEnum.Current;
			}
			else if (ManagerBase<MissionManager>.instance.stageMissionCleared && !mMissionCleared) {
				mMissionCleared = true;
				missionClearFX.Play(this);
				
				yield return new WaitForSeconds(stageMissionDelay);
			}
			
			IEnumerator clearEnum = ProcessClearStage(true);
			while (clearEnum.MoveNext())
				yield return clearEnum.Current;
			
			--PSALogic.instance.waitGameEnd;
		}
		
		private void OnPopCells(EventType eventType, object arg)
		{
			PSACellInfo cellInfo = arg as PSACellInfo;
			if (cellInfo == null)
				return;
			
			StartCoroutine(ProcessPopCells(cellInfo));
		}
		
		private IEnumerator ProcessPopCells(PSACellInfo cellInfo)
		{
			++PSALogic.instance.waitGameEnd;
			
			CellEventFX selectedFx = null;
			
			// Picks the largest popCount that does not exceed popNumber; with equal counts the
			// later entry wins. If none fits, no effect plays, but the mission steps below still
			// run.
			foreach (CellEventFX fx in cellEventFX) {
				if (fx.popCount > cellInfo.popNumber)
					continue;
				
				if (selectedFx != null && selectedFx.popCount > fx.popCount)
					continue;
				
				selectedFx = fx;
			}
			
			if (selectedFx != null) {
				if (mCurrentFX != null)
					mCurrentFX.Stop();
				
				mCurrentFX = selectedFx;
				mCurrentFX.Play(this, cellInfo.starType);
				
				yield return new WaitForSeconds(mCurrentFX.pendingDelay);
			}
			
			if (ManagerBase<MissionManager>.instance.CheckStageMissionPopCount(cellInfo.starType, cellInfo.popNumber)) {
				IEnumerator missionEnum = ProcessMissionAccomplished(true);
				while (missionEnum.MoveNext())
					yield return missionEnum.Current;
			}
			
			List<MissionData> achievements = new List<MissionData>();
			if (ManagerBase<MissionManager>.instance.EndPop(achievements, cellInfo.popNumber))
				AddAchievement(achievements);
			
			// This nested call raises and lowers waitGameEnd on its own, which balances within
			// this coroutine's hold.
			IEnumerator changedEnum = ProcessCellChanged();
			while (changedEnum.MoveNext())
				yield return changedEnum.Current;
			
			--PSALogic.instance.waitGameEnd;
		}
		
		public IEnumerator ProcessMissionAccomplished(bool addScore)
		{
			MissionData mission = ManagerBase<MissionManager>.instance.stageMission;
			mMissionCleared = true;
			
			missionClearFX.Play(this);
			
			if (addScore) {
				// Only shows the mission's score flying from the mission label; no score is added
				// here.
				GameCellScore score = ManagerBase<ObjectCacheManager>.instance.Instantiate(missionScoreFX);
				score.transform.position = PSALogic.instance.missionItem.labelScore.transform.position;
				score.score = mission.score;
				score.gameObject.SetActive(true);
			}
			
			yield return new WaitForSeconds(stageMissionDelay);
			
			List<MissionData> achievements = new List<MissionData>();
			if (ManagerBase<MissionManager>.instance.EndStageMission(achievements))
				AddAchievement(achievements);
		}
		
		private void OnBonusScore(EventType eventType, object arg)
		{
			StartCoroutine(ProcessBonusScore((int)arg));
		}
		
		private IEnumerator ProcessBonusScore(int bonus)
		{
			PSAFactors gameFactors = PSALogic.instance.gameFactors;
			float originScore = gameFactors.score;
			UILabel labelBonus = PSALogic.instance.labelBonus;
			
			float prevBonus = 0;
			float addedBonus = 0;
			
			yield return new WaitForSeconds(0.5f);
			
			while (true) {
				// Adds the larger of a fixed minimum and a share of the remainder, clamped to what
				// is left. With bonus 1000, bonusRate 2.4 and a frame of 0.02 s, the first step is
				// 48. The floor of minBonusRate per second lets the tail finish. The loop ends on
				// the first step of 0, which comes one frame after the full bonus is reached.
				float score = Mathf.Max(minBonusRate * Time.deltaTime, (bonus - addedBonus) * bonusRate * Time.deltaTime);
				if (score + addedBonus > bonus)
					score = bonus - addedBonus;
				
				prevBonus = addedBonus;
				addedBonus += score;
				
				// Measured against the starting score, so fractional steps add up and only whole
				// points are passed to AddScore; the sound plays only when whole points are added.
				int addScore = (int)(originScore + addedBonus - gameFactors.score);
				
				// Rounded up, so the label reads 0 only once the whole bonus is paid.
				labelBonus.text = Mathf.CeilToInt(bonus - addedBonus).ToString("N0");
				gameFactors.AddScore(addScore, PSAScoreType.ClearBonus, false);
				
				if (addScore > 0 && audioBonus)
					SoundManager.instance.PlaySound(audioBonus, SoundType.FX);
				
				if (score == 0)
					break;
				
				yield return null;
			}
			
			yield return new WaitForSeconds(0.5f);
			
			if (PSALogic.instance.objectBonus)
				PSALogic.instance.objectBonus.SetActive(false);
		}
		
		private void OnChangeStatus(GameLogicStatus prevStatus, GameLogicStatus nextStatus)
		{
			if (nextStatus == GameLogicStatus.Success)
				stageSuccessFX.Play(this);
		}
		
		private void OnChangeStageStatus(StageLogicStatus prevStatus, StageLogicStatus nextStatus)
		{
			// Stops the success effect when the stage leaves the result screen.
			if (prevStatus == StageLogicStatus.StageResult)
				stageSuccessFX.Stop();
		}
		
		public void CompleteLetter()
		{
			StartCoroutine(ProcessCompleteLetter());
		}
		
		private IEnumerator ProcessCompleteLetter()
		{
			UISprite[] sprites = PSALogic.instance.spriteLettersOpened;
			// Shows every opened letter and punches each one in turn, letterPunchDelay apart.
			foreach (UISprite sprite in sprites)
				sprite.gameObject.SetActive(true);
			
			letterFX.Play(this);
			
			foreach (UISprite sprite in sprites) {
				iTween.PunchPosition(sprite.gameObject, letterPunchAmount, letterPunchTime);
				yield return new WaitForSeconds(letterPunchDelay);
			}
			
			ItemTemplate item = ItemManager.instance.coinItem.itemTemplate;
			if (!item)
				Logger.LogException(new Exception("GameFXManager.ProcessCompleteLetter() exception : no letter item !!!"));
			
			PSALogic.instance.ResetLetter();
			
			IEnumerator moveEnum = UIFlyTo.ProcessPlay(flyTo, item.shopSmallIconName);
			while (moveEnum.MoveNext())
				yield return moveEnum.Current;
			
			// Online, the social coin item is sent as a diamond count request; otherwise the item
			// is added to the local inventory.
			if (LoginManager.instance.isOnline && item == ItemManager.instance.snsCoinItem.itemTemplate) {
				PHDiamondCount.instance.RequestDiamondCount(1);
			}
			else {
				ItemManager.instance.AddItem(item, 1);
			}
			
			PHLogCount.instance.RequestLogCount(item.itemName, "LetterComplete", string.Empty, 1, ItemManager.instance.coinItem.itemCount);
			
			if (letterCoinFX)
				letterCoinFX.Play(true);
			
			PSALogic.instance.HideLetterMessage();
		}
	}
}
