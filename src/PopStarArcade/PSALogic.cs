/*
 * Runs one stage of a tile-popping grid game as a status machine on top of GameLogic. Init sizes
 * and fills or restores the grid. Intro shows the level dialog and mission. Playing polls each
 * frame for a finished board or a pending save. Scoring awards a leftover-star bonus. Checkout
 * picks Success or Failure by target score. Input arrives through OnPressCell: a first press
 * selects a connected same-starType group through the GetNeighborCells flood fill, and a press on
 * a selected cell runs ProcessPopCells. That coroutine records an undoable GameActionPop, scores
 * cells one by one and compacts columns, then raises the mNeedSave and mCheckGameEnd flags that
 * ProcessPlaying consumes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using NorneFen;
using NorneFen.FX;
using NorneFen.GGame;
using NorneFen.UI;
using NorneFen.Util;

namespace PopStarArcade
{
	using GameCellInfo = NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType>;

	public class PSALogic : GameLogic
	{
		#region -- FIELDS ------------------------------------------------------------------------
		
		/// <summary>
		/// Set in Awake and cleared in OnDestroy, so it is null before the component wakes and
		/// after it is destroyed.
		/// </summary>
		public static PSALogic mInstance;
		
		/// <summary>
		/// Copied with gameColumns into gameGrid in OnEnterInit before base.OnEnterInit runs, so
		/// the grid is built at this size.
		/// </summary>
		public int gameRows = 10;
		
		public int gameColumns = 10;
		
		public PSAFactors gameFactors;
		
		public PSASerializer gameSerializer;
		
		public AudioClip[] bgmClips = new AudioClip[0];
		
		public Single bgmVolume = 0.5f;
		
		public UIMissionItem missionItem;

		public UIDlgLevelInfo levelInfoDialog;

		public Single levelInfoDelay = 0.6f;

		public Single levelInfoCloseDelay = 0.25f;

		public Single selectionDelay = 2f;

		public UILabel labelSelection;

		public GameObject[] objectMission = new GameObject[0];

		/// <summary>
		/// Cycle order for pressing a letter or weather cell: the next entry after the cell's
		/// current type that is not above maxStarTypes is used. With maxStarTypes 3, type 3 (index
		/// 4) wraps past 4 and 5 to type 2.
		/// </summary>
		public Int32[] starTypeOrder = new Int32[] {4, 5, 2, 1, 3};

		[NonSerialized]
		public Int32 maxPopStarType;

		[NonSerialized]
		public Int32 maxPopCount;

		[NonSerialized]
		public Int32 lastPopCount;

		[NonSerialized]
		public Int32 restCellCount;

		/// <summary>
		/// With maxBonus 2000 and bonusPenalty 200, CalculateBonus gives 1800 for 1 leftover star,
		/// 1200 for 2, 200 for 3 and 0 from 4 on.
		/// </summary>
		public Int32 maxBonus = 2000;

		public Int32 allClearBonus = 2500;

		public Int32 bonusPenalty = 200;

		/// <summary>
		/// Starting per-star pause in scoring; the non-clear branch lowers it by 0.015 per star
		/// down to 0.08.
		/// </summary>
		public Single bonusDelay = 0.3f;

		public Single bonusDisplay = 1.5f;
		
		public GameCellScore popScoreFX;
		
		public GameObject objectScore;
		
		public GameObject objectBonus;
		
		public UILabel labelBonus;
		
		public AudioClip audioSelect;
		
		public AudioClip audioNoSelect;
		
		public AudioClip audioUndo;
		
		public AudioClip audioStage;
		
		public AudioClip audioScore;
		
		public AudioClip audioMission;

		public AudioClip audioCellIntro;
		
		public AudioClip[] audioStageFailed;
		
		public TweenAlpha letterMessage;
		
		public GameObject letterObject;
		
		[NonSerialized]
		public WeatherEffect stageWeather;

		[NonSerialized]
		public Single weatherDuration;

		[DataSerializable]
		public Int32 maxStarTypes = 5;
		
		protected Single mActionTime;
		
		private PSAGameData mGameData;
		private PSAPlayData mPlayData;
		private PSASaveData mSaveData;
		
		[DataSerializable]
		public Int32 weatherCell = 1;
		
		[DataSerializable]
		public Single letterCellRate = 0.01f;
		
		/// <summary>
		/// Letters are opened through mGameData.OpenLetter, and the returned index selects the
		/// matching slot in spriteLettersOpened.
		/// </summary>
		public String letters = "POPSTAR";

		public UISprite[] spriteLettersOpened = new UISprite[0];

		public Single lettersShowDuration = 3f;

		/// <summary>
		/// Loaded from the "ShowLetterMSG" storage key in Start; HideLetterMessage turns it off and
		/// persists that.
		/// </summary>
		private Boolean mShowLetterMessage = true;

		/// <summary>
		/// Paired with weatherTimeRange to map a pop size to weather seconds: with both at (2, 30),
		/// popping 16 cells gives t = (16-2)/28 = 0.5 and 16 seconds. Mathf.Lerp clamps t, so pops
		/// under 2 or over 30 cells stay at 2 or 30 seconds.
		/// </summary>
		public Vector2 weatherCellRange = new Vector2(2f, 30f);

		public Vector2 weatherTimeRange = new Vector2(2f, 30f);

		public Single endFlashDuration = 1.2f;
		
		public Single endFlashLoopTime = 0.1f;

		/// <summary>
		/// Each popped cell past this count rolls once at letterRate for a new letter: a 9-cell pop
		/// makes 4 rolls at 0.25, one letter on average. A 5-cell pop makes none.
		/// </summary>
		public Int32 letterPopStart = 5;

		public Single letterRate = 0.25f;

		/// <summary>
		/// Delay between pops once more than 16 cells have gone: Clamp(0.1 + 0.03 * (n - 16), 0.12,
		/// 0.2). With n=17 that is 0.13, and n=20 gives 0.22, clamped to 0.2. Before that a flat
		/// 0.1 is used.
		/// </summary>
		public Single cellDestroyDelay = 0.1f;

		public Single cellDestroyDelayDelta = 0.03f;

		public Vector2 cellDestroyDelayRange = new Vector2(0.12f, 0.2f);
		
		public Single weatherAffectTime = 0.05f;

		public Boolean canChangeStarLetter = true;

		public Boolean canChangeStarWeather = true;
		
		/// <summary>
		/// Raised at the end of each pop; ProcessPlaying clears it and saves play data on its next
		/// free frame.
		/// </summary>
		private Boolean mNeedSave = false;
		
		/// <summary>
		/// Latched once CheckGameEnd reports an end, so later frames go straight to the end branch
		/// without rescanning.
		/// </summary>
		private Boolean mGameEnded = false;

		/// <summary>
		/// Makes ProcessPlaying call StopWeather only once while it waits for running weather to
		/// finish.
		/// </summary>
		private Boolean mWaitingForWeather = false;

		/// <summary>
		/// Request flag: pops, star-type changes and entering Playing set it, and ProcessPlaying
		/// clears it when it runs CheckGameEnd.
		/// </summary>
		private Boolean mCheckGameEnd = false;
		
		public HashSet<GameCellInfo> weatherCells = new HashSet<GameCellInfo>();
		
		/// <summary>
		/// Scratch set that CheckGameEnd clears and refills for each group it probes.
		/// </summary>
		public HashSet<GameCellInfo> hintCells = new HashSet<GameCellInfo>();

		/// <summary>
		/// Keeps the end-of-game flash from restarting every frame; ProcessScoring clears it after
		/// endFlashDuration.
		/// </summary>
		private Boolean mFlashingCells = false; 

		/// <summary>
		/// While nonzero, ProcessPlaying holds off entering Scoring even after the game has ended.
		/// </summary>
		public Int32 waitGameEnd = 0;
		
		/// <summary>
		/// Undo stack: AddGameAction pushes one GameActionPop per pop and ProcessUndoActions
		/// removes and reverts the last one.
		/// </summary>
		protected List<GameAction> mGameActions = new List<GameAction>();
		
		/// <summary>
		/// Set by CheckGameEnd when no Normal Star cells remain; ProcessScoring uses it to choose
		/// the all-clear branch.
		/// </summary>
		private Boolean mAllClear = false; 
		
		/// <summary>
		/// Incremented per pop and stamped on popped cells (popId) and on the cells that fall
		/// because of them (waitingPopId).
		/// </summary>
		private Int32 mPoppingId = 0;
		
		/// <summary>
		/// Number of ProcessPopCells runs in flight; changed through the popping setter so its zero
		/// check fires.
		/// </summary>
		private Int32 mPopping = 0;

		private Boolean mUndoing = false;

		private Boolean mProcessingDisplay = false;
		
		public PSACellIntroSettings cellIntroSetting = new PSACellIntroSettings();

		/// <summary>
		/// When non-empty on a fresh stage, OnEnterInit parses it as the layout instead of random
		/// cells, then empties it, so it applies to one stage only.
		/// </summary>
		[Multiline]
		public String cellInfoValues = String.Empty;
		
		/// <summary>
		/// Index into bgmClips of the playing track, or -1 when none is playing.
		/// </summary>
		private Int32 gCurrentBgm = -1;
		
		/// <summary>
		/// Veto hooks run before a press is handled: each gets canOpen by ref, and the first to set
		/// it false stops the press.
		/// </summary>
		public List<OnPreOpenCell> onPreOpenCell = new List<OnPreOpenCell>();
		
		public Boolean debug;
		
		#endregion -- FIELDS ---------------------------------------------------------------------
		
		#region -- PROPERTIES --------------------------------------------------------------------
		
		public static PSALogic instance
		{
			get { return mInstance; }
		}

		public new PSAGrid gameGrid
		{
			get { return base.gameGrid as PSAGrid; }
		}
		
		public List<GameAction> gameActions
		{
			get { return mGameActions; }
		}
		
		public Boolean checkGameEnd
		{
			get { return mCheckGameEnd; }
			set { mCheckGameEnd = value; }
		}
		
		public Int32 poppingId
		{
			get { return mPoppingId; }
		}
		
		public Int32 popping
		{
			get
			{
				return mPopping;	
			}
			set
			{
				mPopping = value;
				// Once the last running pop finishes and the grid has no dirty cells, the grid
				// checks whether columns must shift left.
				if (mPopping == 0 && gameGrid.dirtyCells == 0)
				{
					gameGrid.CheckShiftLeft();
				}
			}
		}
		
		public Boolean isPopping
		{
			get { return mPopping != 0; }
		}
		
		public Boolean canUndo
		{
			get { return mGameActions.Count > 0; }
		}
		
		public Boolean undoing
		{
			get { return mUndoing; }
		}
		
		#endregion -- PROPERTIES ------------------------------------------------------------------
		
		#region -- METHODS -----------------------------------------------------------------------
		
		/// <summary>
		/// A group of n scores n² × 5, and a lone cell scores 0. With onlyOneCell the nth cell's
		/// share (2n - 1) × 5 is returned instead, so a 3-cell group pays 5, 15 and 25, summing to
		/// 45 = 9 × 5.
		/// </summary>
		public static Int32 CalculateScore(Int32 popCellCount, Boolean onlyOneCell = false)
		{
			if (popCellCount == 1 && !onlyOneCell)
			{
				return 0;
			}
			if (!onlyOneCell)
			{
				return (Int32)(Mathf.Pow(popCellCount, 2) * 5);
			}
			return ((Int32)Mathf.Pow(popCellCount, 2) - (Int32)Mathf.Pow(popCellCount - 1, 2)) * 5;
		}

		/// <summary>
		/// Zero leftover stars return the flat allClearBonus; otherwise the penalty grows with the
		/// square of the count and the result is floored at 0.
		/// </summary>
		public Int32 CalculateBonus(Int32 restCellCount)
		{
			if (restCellCount == 0)
			{
				return allClearBonus;
			}
			return Mathf.Max(0, maxBonus - restCellCount * restCellCount * bonusPenalty);
		}
		
		protected override void Awake()
		{
			base.Awake();
			mInstance = this;
			// The three data objects are cached once here; later init, save and letter calls all
			// go through them.
			mGameData = ManagerBase<PSADataManager>.instance.gameData;
			mPlayData = ManagerBase<PSADataManager>.instance.playData;
			mSaveData = ManagerBase<PSADataManager>.instance.saveData;
			// Hidden until OnEnterIntro assigns a mission.
			ShowStageMission(false);
			
			if (letterMessage)
			{
				letterMessage.gameObject.SetActive(false);
			}
		}
		
		protected override void Start()
		{
			base.Start();
			
			if (gameFactors)
			{
				gameFactors.onScoreGoaled.Add(OnScoreGoal);
			}

			// The landing sound comes from the grid's template cell, and throttling it to 0.05 s
			// spacing keeps many cells that land together from stacking the clip.
			PSACell cell = gameGrid.itemTemplate as PSACell;
			ManagerBase<SoundManager>.instance.SetMinInterval(cell.audioLanding, 0.05f);
			
			if (labelSelection)
			{
				labelSelection.gameObject.SetActive(false);
			}
			
			foreach (UISprite sprite in spriteLettersOpened)
			{
				sprite.gameObject.SetActive(false);
			}
			
			GameActionPop.SimulateCellMovement(new PSACellInfo.Settings(), gameGrid.itemSize.y);

			if (objectBonus)
			{
				objectBonus.SetActive(false);
			}

			// If the stored value is missing or invalid the field keeps its default true; a parse
			// failure leaves it false, since TryParse writes false on failure.
			DataStorageValue showLetterMSG = ManagerBase<DataStorageManager>.instance.LoadString("ShowLetterMSG");
			if (showLetterMSG.isValid)
			{
				Boolean.TryParse(showLetterMSG.parsed, out mShowLetterMessage);
			}

			UpdateLetters();
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Quitting or destroying mid-stage saves play data so the stage can be resumed.
			if (status == GameLogicStatus.Playing)
			{
				mPlayData.SaveData(false);
			}
			mInstance = null;
			if (gameFactors)
			{
				gameFactors.onScoreGoaled.Remove(OnScoreGoal);
			}
		}

		protected virtual void OnApplicationQuit()
		{
			if (status == GameLogicStatus.Playing)
			{
				mPlayData.SaveData(false);
			}
		}

		protected override void OnEnterIntro()
		{
			PlayRandomBGM();
			// Each stage starts with an empty undo stack and fresh factors, pop record and
			// weather.
			ClearGameAction();
			gameFactors.StartStage();
			maxPopCount = 0;
			stageWeather = WeatherEffect.None;
			weatherDuration = 0f;
			ManagerBase<EventManagerBase<EventType>>.instance.ThrowEvent(EventType.Stage_Intro);
			gameGrid.cellManager.SetRandomCellTypes(GameCellType.Star, 1, maxStarTypes);
			
			ShowStageMission(false);
			// A resumed stage reloads play data and rebuilds its stored mission; otherwise a new
			// mission is generated.
			if (ManagerBase<GameManager>.instance.resumeGame)
			{
				ManagerBase<PSADataManager>.instance.playData.LoadData(false);
				ManagerBase<MissionManager>.instance.SetupStageMission();
			}
			else
			{
				ManagerBase<MissionManager>.instance.MakeStageMission();
			}
			missionItem.mission = ManagerBase<MissionManager>.instance.stageMission;
			ShowStageMission(true);
			base.OnEnterIntro();
		}

		protected override IEnumerator ProcessIntro()
		{
			if (levelInfoDialog)
			{
				// Sequence timing is levelInfoDelay × (2 + objectMission.Length) plus
				// levelInfoCloseDelay: with defaults and two mission objects, 0.6 × 4 + 0.25 =
				// 2.65 seconds before the dialog closes.
				UIDlgLevelInfo dialog = Generic.Instantiate(levelInfoDialog);
				dialog.gameObject.SetActive(true);

				if (audioStage)
				{
					ManagerBase<SoundManager>.instance.PlaySound(audioStage, SoundType.FX);
				}
				yield return new WaitForSeconds(levelInfoDelay);

				if (audioScore)
				{
					ManagerBase<SoundManager>.instance.PlaySound(audioScore, SoundType.FX);
				}
				iTween.PunchScale(objectScore, new Vector3(0.3f, 0.3f, 0), 0.75f);
				TweenColor colorScore = objectScore.GetComponent<TweenColor>();
				if (colorScore)
				{
					colorScore.enabled = true;
				}
				yield return new WaitForSeconds(levelInfoDelay);
				if (colorScore)
				{
					// Each tween is disabled after its step and reset to white so the highlight
					// doesn't linger.
					colorScore.value = Color.white;
					colorScore.enabled = false;
				}

				foreach (GameObject go in objectMission)
				{
					if (audioMission)
					{
						ManagerBase<SoundManager>.instance.PlaySound(audioMission, SoundType.FX);
					}
					iTween.PunchScale(go, new Vector3(0.3f, 0.3f, 0), 0.75f);
					TweenColor colorMission = go.GetComponent<TweenColor>();
					if (colorMission)
					{
						colorMission.enabled = true;
					}
					yield return new WaitForSeconds(levelInfoDelay);
					if (colorMission)
					{
						colorMission.value = Color.white;
						colorMission.enabled = false;
					}
				}

				yield return new WaitForSeconds(levelInfoCloseDelay);
				dialog.CloseDialog();
			}
			
			// A resumed stage re-checks the loaded score and refreshes cell effects before the
			// base intro runs.
			if (ManagerBase<GameManager>.instance.resumeGame)
			{
				gameFactors.CheckScore();
				GameFXManager.instance.PostCellChanged();
			}

			// The base iterator is reached through a non-iterator wrapper, and its steps are
			// forwarded one by one so the base sequence runs inside this coroutine.
			IEnumerator baseEnum = BaseProcessIntro();
			while (baseEnum.MoveNext()) yield return baseEnum.Current;
		}
		
		private IEnumerator BaseProcessIntro()
		{
			return base.ProcessIntro();
		}

		public void StartGame()
		{
			
		}

		protected override void OnEnterInit()
		{
			gameGrid.rows = gameRows;
			gameGrid.columns = gameColumns;
			base.OnEnterInit();
			mPoppingId = 0;

			// Layout source in priority order: saved play data on resume, then cellInfoValues,
			// then a random fill with weather and letter cells outside Simple mode.
			if (ManagerBase<GameManager>.instance.resumeGame)
			{
				mPlayData.LoadData(true);
			}
			else
			{
				if (!String.IsNullOrEmpty(cellInfoValues))
				{
					mPlayData.ParseCellString(cellInfoValues);
				}
				else
				{
					gameGrid.RefreshPositions();
					if (ManagerBase<GameManager>.instance.gameMode != GameMode.Simple)
					{
						stageWeather = gameGrid.SetWeatherCell(weatherCell);
						gameGrid.SetLetterCell(letterCellRate);
					}
				}
			}
			
			restCellCount = gameGrid.CellCount(GameCellStatus.Normal, GameCellType.Star);
			cellInfoValues = String.Empty;
			
			if (audioCellIntro)
			{
				ManagerBase<SoundManager>.instance.PlaySound(audioCellIntro, SoundType.FX);
			}
			gameGrid.PlayCellIntro();
			ShowStageMission(true);
		}
		
		protected override IEnumerator ProcessInit()
		{
			IEnumerator baseIter = BaseProcessInit();
			while (baseIter.MoveNext()) yield return baseIter.Current;

			// One frame is skipped so the intro animation can mark cells dirty, then the wait
			// lasts until every cell has settled before the stage is saved.
			yield return null;
			while (gameGrid.dirtyCells != 0)
			{
				yield return null;
			}

			mPlayData.SaveData(true);

			// Only a fresh stage is counted as new; the resume flag is cleared afterwards so later
			// stages start fresh.
			if (!ManagerBase<GameManager>.instance.resumeGame)
			{
				mGameData.NewStage();
			}

			ManagerBase<GameManager>.instance.resumeGame = false;
		}
		
		private IEnumerator BaseProcessInit()
		{
			return base.ProcessInit();
		}
		
		protected override void OnEnterPlaying()
		{
			base.OnEnterPlaying();
			// Forces an immediate end check, since a new or restored board may already have no
			// moves.
			mCheckGameEnd = true;
			mGameEnded = false;
			mWaitingForWeather = false;
			ItemManager.instance.ignoreCountItemInput = 0;
		}
		
		protected override IEnumerator ProcessPlaying()
		{
			while (true)
			{
				// Nothing is evaluated while the grid is moving cells, so end checks and saves see
				// a settled board.
				if (gameGrid.isBusy || mProcessingDisplay)
				{
					yield return null;
					continue;
				}
				
				if (mGameEnded || mCheckGameEnd)
				{
					mCheckGameEnd = false;
					if (mGameEnded || CheckGameEnd())
					{
						mGameEnded = true;
						// The flash starts once per ending, and ignoreCountItemInput is raised
						// with it.
						if (!mFlashingCells)
						{
							mFlashingCells = true;
							ItemManager.instance.ignoreCountItemInput++;
							FlashCells(new Color(1, 1, 1, 0), endFlashLoopTime, 0f);
						}
						// Scoring starts only when nothing holds waitGameEnd and no weather is
						// running. Otherwise running weather is stopped once and the loop keeps
						// polling until it ends.
						if (waitGameEnd == 0 && GameFXManager.instance.weather == WeatherEffect.None)
						{
							// Play data is saved before leaving Playing, and the move to Scoring
							// waits while the grid is paused.
							mPlayData.SaveData(true);
							while (gameGrid && gameGrid.paused)
							{
								yield return null;
							}
							EnterStatus(GameLogicStatus.Scoring);
							break;
						}
						else if (!mWaitingForWeather && GameFXManager.instance.weather != WeatherEffect.None)
						{
							mWaitingForWeather = true;
							GameFXManager.instance.StopWeather();
							yield return null;
							continue;
						}
					}
				}

				if (mNeedSave)
				{
					mNeedSave = false;
					mPlayData.SaveData(true);
					yield return null;
					continue;
				}
				
				yield return null;
			}
		}
		
		protected override IEnumerator ProcessScoring()
		{
			Int32 bonus = maxBonus;
			Int32 cellCount = 0;
			
			
			// All-clear path: leftover Normal star cells, which can only be non-Star types such as
			// letters or weather, turn to Bonus one by one. Letters among them are opened, then
			// the all-clear effect plays and the flat bonus is added.
			if (mAllClear)
			{
				yield return new WaitForSeconds(endFlashDuration);
				mFlashingCells = false;
				for (Int32 row = 0; row < gameGrid.rows; row++)
				{
					for (Int32 col = 0; col < gameGrid.columns; col++)
					{
						PSACellInfo cellInfo = GetCellInfo(row, col);
						if (cellInfo == null || cellInfo.cellStatus != GameCellStatus.Normal || !cellInfo.isStar)
						{
							continue;
						}
						if (cellInfo.cellType == GameCellType.Letter)
						{
							OpenLetter(cellInfo);
						}
						cellInfo.cellStatus = GameCellStatus.Bonus;
						yield return new WaitForSeconds(bonusDelay);
					}
				}

				IEnumerator allClear = GameFXManager.instance.ProcessAllClear();
				while (allClear.MoveNext()) yield return allClear.Current;

				bonus = allClearBonus;
				if (labelBonus)
				{
					labelBonus.text = bonus.ToString("N0");
				}
				if (objectBonus)
				{
					objectBonus.SetActive(true);
				}
				yield return new WaitForSeconds(0.5f);
				if (labelBonus)
				{
					gameFactors.AddScore(bonus, PSAScoreType.ClearBonus, true);
					ManagerBase<EventManagerBase<EventType>>.instance.ThrowEvent(EventType.Bonus_Score, bonus);
				}
				else
				{
					gameFactors.AddScore(bonus, PSAScoreType.ClearBonus);
				}
			}
			else
			{
				// Leftover path: the label starts at maxBonus and each leftover star recomputes
				// the bonus from the running count. With 3 leftovers it reads 1800, 1200, then
				// 200, and 200 is added.
				if (objectBonus)
				{
					objectBonus.SetActive(true);
				}
				if (labelBonus)
				{
					labelBonus.text = bonus.ToString("N0");
				}

				FlashCells(new Color(1, 1, 1, 0), endFlashLoopTime, endFlashDuration);
				yield return new WaitForSeconds(endFlashDuration);
				mFlashingCells = false;
				Single tempBonusDelay = bonusDelay;

				for (Int32 row = 0; row < gameGrid.rows; row++)
				{
					for (Int32 col = 0; col < gameGrid.columns; col++)
					{
						PSACellInfo cellInfo = GetCellInfo(row, col);
						if (cellInfo == null || cellInfo.cellStatus != GameCellStatus.Normal || !cellInfo.isStar)
						{
							continue;
						}
						cellInfo.cellStatus = GameCellStatus.Bonus;
						cellCount++;
						bonus = CalculateBonus(cellCount);
						tempBonusDelay -= 0.015f;
						tempBonusDelay = Math.Max(0.08f, tempBonusDelay);
						if (labelBonus)
						{
							labelBonus.text = bonus.ToString("N0");
							iTween.PunchScale(labelBonus.gameObject, new Vector3(0.5f, 0.5f, 0), tempBonusDelay - 0.05f);
						}
						// Once the bonus hits 0 the remaining stars are marked without pauses.
						if (bonus > 0)
						{
							yield return new WaitForSeconds(tempBonusDelay);
						}
					}
				}
				
				if (bonus > 0)
				{
					yield return new WaitForSeconds(0.5f);
					if (labelBonus)
					{
						gameFactors.AddScore(bonus, PSAScoreType.ClearBonus, true);
						ManagerBase<EventManagerBase<EventType>>.instance.ThrowEvent(EventType.Bonus_Score, (object)bonus);
					}
					else
					{
						gameFactors.AddScore(bonus, PSAScoreType.ClearBonus);
					}
				}
				else if (objectBonus)
				{
					objectBonus.SetActive(false);
				}
			}
			
			GameCellScore.ClearInstances();
			
			// wait until scores are all composed to total score
			while (objectBonus && objectBonus.activeSelf)
			{
				yield return null;
			}

			IEnumerator stageClear = GameFXManager.instance.ProcessClearStage(true);
			while (stageClear.MoveNext()) yield return stageClear.Current;

			// If the tallied score differs from the predicted finalScore, the mismatch is logged
			// and SetScore is called with the tallied score.
			if (gameFactors.score != gameFactors.finalScore)
			{
				Logger.LogError("PSALogic.ProcessScoring() error : scores not matched (real : " + gameFactors.score + " / predicted : " + gameFactors.finalScore);
				gameFactors.SetScore(gameFactors.score);
			}
			
			while (gameGrid && gameGrid.paused)
			{
				yield return null;
			}
		}
		
		protected override IEnumerator ProcessCheckout()
		{
			// Stage data and missions are closed before the pause wait; any earned achievements
			// are queued for display.
			mGameData.EndStage();
			List<MissionData> achievements = new List<MissionData>();
			if (ManagerBase<MissionManager>.instance.EndStage(achievements))
			{
				GameFXManager.instance.AddAchievement(achievements);
			}

			while (gameGrid && gameGrid.paused)
			{
				yield return null;
			}
			
			// Meeting the target exactly counts as success.
			if (gameFactors.score >= gameFactors.targetScore)
			{
				EnterStatus(GameLogicStatus.Success);
			}
			else
			{
				EnterStatus(GameLogicStatus.Failure);
			}
		}
		
		protected override void OnEnterSuccess()
		{
			ManagerBase<EventManagerBase<EventType>>.instance.ThrowEvent(EventType.Stage_Success);
			base.OnEnterSuccess();
		}
		
		protected override IEnumerator ProcessSuccess()
		{
			IEnumerator baseProcess = BaseProcessSuccess();
			while (baseProcess.MoveNext()) yield return baseProcess.Current;
			EndProcessing();
		}
		
		private IEnumerator BaseProcessSuccess()
		{
			return base.ProcessSuccess();
		} 
		
		protected override void OnEnterFailure()
		{
			if (bgmClips.Length > 0)
			{
				// Resetting the index lets the next PlayRandomBGM pick any clip, including the
				// last one.
				gCurrentBgm = -1;
				ManagerBase<SoundManager>.instance.ChangeSound(null, SoundType.BGM, 1f, 1f, 1f);
			}
			foreach (AudioClip clip in audioStageFailed)
			{
				ManagerBase<SoundManager>.instance.PlaySound(clip, SoundType.FX);
			}
			
			ManagerBase<EventManagerBase<EventType>>.instance.ThrowEvent(EventType.Stage_Failure);
			base.OnEnterFailure();
			EndProcessing();
			// Failed stages clear saved play data, so they cannot be resumed.
			mPlayData.ClearData();
		}
		
		public void PlayRandomBGM()
		{
			if (bgmClips.Length == 0)
			{
				return;
			}
			Int32 randomBGM = UnityEngine.Random.Range(0, bgmClips.Length);
			// Rerolls until the pick differs from the current track. With a single clip no reroll
			// happens, and if that clip is already playing the method returns without restarting
			// it.
			while (randomBGM == gCurrentBgm && bgmClips.Length > 1)
			{
				randomBGM = UnityEngine.Random.Range(0, bgmClips.Length);
			}
			if (gCurrentBgm == randomBGM)
			{
				return;
			}
			gCurrentBgm = randomBGM;
			AudioClip bgmToPlay = bgmClips[randomBGM];
			ManagerBase<SoundManager>.instance.ChangeSound(bgmToPlay, SoundType.BGM, 1f, bgmVolume, 1f);
		}

		public PSACellInfo GetCellInfo(Int32 row, Int32 column)
		{
			return gameGrid.GetCellInfo(row, column);
		}
		
		public void ClearSelection()
		{
			if (gameGrid.selectedCells.Count == 0)
			{
				return;
			}
			gameGrid.ClearSelection();
			UpdateSelection();
		}
		
		/// <summary>
		/// Copies the selected cells into one pop action and pushes it. The undo item is refreshed
		/// only when the stack grows from empty. The returned count is the action's 1-based
		/// sequence number, later used by AddGameActionLetter.
		/// </summary>
		public Int32 AddGameAction(List<GameCellInfo> selectedCellList)
		{
			GameActionPop gameAction = new GameActionPop();
			foreach (PSACellInfo cellInfo in selectedCellList)
			{
				gameAction.AddCellInfo(cellInfo);
			}
			
			gameAction.CompleteAction();
			mGameActions.Add(gameAction);
			if (mGameActions.Count == 1 && ItemManager.instance.undoItem != null)
			{
				ItemManager.instance.undoItem.UpdateUsable();
			}
			return mGameActions.Count;
		}
		
		public void AddGameActionLetter(PSACellInfo cellInfo, Int32 actionSeq)
		{
			// A sequence beyond the stack means that action is gone (for example undone), so the
			// letter is not recorded.
			if (mGameActions.Count < actionSeq)
			{
				return;
			}
			GameActionPop action = mGameActions[actionSeq - 1] as GameActionPop;
			if (action == null)
			{
				return;
			}
			action.AddLetterCell(cellInfo);
		}
		
		public void ClearGameAction()
		{
			mActionTime = 0f;
			mGameActions.Clear();
			if (ItemManager.instance.undoItem != null)
			{
				ItemManager.instance.undoItem.UpdateUsable();
			}
		}
		
		public Boolean UndoGameActions()
		{
			if (mUndoing || mGameActions.Count == 0)
			{
				return false;
			}
			// Unity runs the coroutine synchronously up to its first yield, so the last action has
			// already been removed when the count is checked just after.
			StartCoroutine(ProcessUndoActions());
			if (mGameActions.Count == 0 && ItemManager.instance.undoItem != null)
			{
				ItemManager.instance.undoItem.UpdateUsable();
			}
			return true;
		}
		
		private IEnumerator ProcessUndoActions()
		{
			if (mGameActions.Count == 0)
			{
				yield break;
			}
			mUndoing = true;
			// Item input is counted up for the undo's duration and released after the undo event
			// is thrown.
			ItemManager.instance.ignoreCountItemInput++;
			GameAction lastAction = mGameActions[mGameActions.Count - 1];
			mGameActions.RemoveAt(mGameActions.Count - 1);
			IEnumerator action = lastAction.ProcessUndo(audioUndo);
			while (action.MoveNext())
			{
				yield return action.Current;
			}
			ManagerBase<EventManagerBase<EventType>>.instance.ThrowEvent(EventType.Game_UndoFinished);
			ItemManager.instance.ignoreCountItemInput--;
			mUndoing = false;
			
			mPlayData.SaveData(true);
		}

		public void UpdateLetters()
		{
			// Complete only when both arrays are non-empty and every index covered by both is
			// opened. In that case the letter set is cleared and the slots are redrawn.
			Boolean complete = letters.Length > 0 && spriteLettersOpened.Length > 0;
			for (Int32 indexI = 0; indexI < letters.Length && indexI < spriteLettersOpened.Length; indexI++)
			{
				Boolean wasActive = mGameData.IsLetterOpened(indexI);
				if (!wasActive)
				{
					complete = false;
				}
				spriteLettersOpened[indexI].gameObject.SetActive(wasActive);
			}
			if (complete)
			{
				ResetLetter();
			}
		}
		
		public Boolean CheckGameEnd()
		{
			if (undoing)
			{
				return false;
			}
			Boolean isEnd = true;
			// Cells stamped with this frame's time were already counted as part of a group found
			// earlier in this scan, so each group is probed once.
			Single time = Time.time;
			Int32 normalCount = 0;
			for (Int32 col = 0; col < gameGrid.columns; col++)
			{
				for (Int32 row = 0; row < gameGrid.rows; row++)
				{
					PSACellInfo cellInfo = GetCellInfo(row, col);
					if (cellInfo == null)
					{
						continue;
					}
					if (cellInfo.cellStatus != GameCellStatus.Normal || !cellInfo.isStar)
					{
						// Popped, bonus or non-star cells lose their count label and neighbor
						// count.
						cellInfo.text = String.Empty;
						cellInfo.neighborCount = 0;
						continue;
					}
					if (cellInfo.cellType == GameCellType.Star)
					{
						normalCount++;
					}
					if (cellInfo.checkTime == time)
					{
						continue;
					}
					// A convertible letter or weather cell keeps the game going, since pressing it
					// changes its star type.
					if ((canChangeStarLetter && cellInfo.cellType == GameCellType.Letter) || (canChangeStarWeather && cellInfo.cellType == GameCellType.Weather))
					{
						isEnd = false;	
					}
					hintCells.Clear();
					GetNeighborCells(cellInfo as PSACellInfo, false, 0, hintCells);
					if (hintCells.Count == 0)
					{
						cellInfo.checkTime = time;
						cellInfo.neighborCount = 0;
						cellInfo.CompleteCheck(hintCells, time);
					}
					else
					{
						// Every member of a group gets the group size as neighborCount; a group
						// larger than 1 is a legal move.
						foreach (PSACellInfo neighbor in hintCells)
						{
							neighbor.checkTime = time;
							neighbor.neighborCount = hintCells.Count;
							neighbor.CompleteCheck(hintCells, time);
						}
					}
					
					if (hintCells.Count > 1)
					{
						isEnd = false;
					}
				}
			}
			
			restCellCount = gameGrid.CellCount(GameCellStatus.Normal, GameCellType.Star);
			// The per-cell tally should equal the grid's own count; a mismatch is logged as an
			// exception but does not stop the check.
			if (normalCount != restCellCount)
			{
				Logger.LogException(new Exception("PSALogic.CheckGameEnd() exception : normal star count is inconsistent !!!"));
			}
			// An empty board always ends the game and selects the all-clear scoring branch.
			if (restCellCount == 0)
			{
				mAllClear = true;
				isEnd = true;
			}
			else
			{
				mAllClear = false;
			}
			return isEnd;
		}
		
		/// <summary>
		/// Flashes every star cell that has a cell object, whatever its status, and returns how
		/// many were flashed.
		/// </summary>
		public Int32 FlashCells(Color color, Single loopTime, Single duration)
		{
			Int32 cellCount = 0;
			for (Int32 row = 0; row < gameGrid.rows; row++)
			{
				for (Int32 col = 0; col < gameGrid.columns; col++)
				{
					PSACellInfo cellInfo = GetCellInfo(row, col);
					if (cellInfo == null || !cellInfo.cell || !cellInfo.isStar)
					{
						continue;
					}
					cellCount++;
					cellInfo.cell.Flash(color, loopTime, duration);
				}
			}
			return cellCount;
		}
		
		public void OpenLetter(PSACellInfo cellInfo)
		{
			// An index of -1 means the letter was not accepted, so no message or animation plays.
			Int32 index = mGameData.OpenLetter(letters, cellInfo.letter);
			if (index == -1)
			{
				return;
			}

			if (mShowLetterMessage)
			{
				ShowLetterMessage();
			}

			// A cell showing a letter animates it into its slot, and cell.letter is then nulled so
			// it is not animated twice. Without a visual, the slot is simply shown.
			if (cellInfo.cell && cellInfo.cell.letter)
			{
				cellInfo.cell.letter.PlayOpen(spriteLettersOpened[index].transform);
				cellInfo.cell.letter = null;
			}
			else
			{
				spriteLettersOpened[index].gameObject.SetActive(true);
			}
		}

		public void ShowLetterMessage()
		{
			if (letterMessage)
			{
				// Re-showing while already visible replays the fade from the start.
				if (!letterMessage.gameObject.activeSelf)
				{
					letterMessage.gameObject.SetActive(true);
				}
				else
				{
					letterMessage.ResetToBeginning();
					letterMessage.PlayForward();
				}
			}
		}

		public void HideLetterMessage()
		{
			mShowLetterMessage = false;
			// Persisted as the bool's string, which Start parses back on the next run.
			ManagerBase<DataStorageManager>.instance.SaveString("ShowLetterMSG", mShowLetterMessage.ToString());
		}

		public void ResetLetter()
		{
			mGameData.ClearLetter();
			UpdateLetters();
		}

		public void ShowStageMission(Boolean show)
		{
			// The mission widget stays hidden while no mission is assigned, even when show is
			// true.
			missionItem.gameObject.SetActive(show && missionItem.mission != null);
		}

		private void OnScoreGoal()
		{
			
		}
		
		/// <summary>
		/// Handlers can set open to false to veto a press; OnPressEmtpy passes a null cell.
		/// </summary>
		public delegate void OnPreOpenCell(PSACellInfo cellInfo, ref Boolean open);

		private IEnumerator ProcessSelectCell(PSACellInfo cellInfo, Boolean popImmediate)
		{
			gameGrid.ClearSelection();
			GetNeighborCells(cellInfo, false, 0, gameGrid.selectedCells);
			
			// A lone cell is not a valid selection, so the set is emptied.
			if (gameGrid.selectedCells.Count == 1)
			{
				gameGrid.selectedCells.Clear();
			}
			
			HashSet<GameCellInfo> candidates = new HashSet<GameCellInfo>(gameGrid.selectedCells);
			
			foreach (PSACellInfo neighbor in candidates)
			{
				GetNeighborCells(neighbor, true, gameGrid.selectedCells.Count, gameGrid.selectedCells);
			}
			
			// The count label goes on the group's topmost row (smallest row index) at its
			// rightmost column there: for cells (3,1), (2,1), (2,4) it lands on (2,4).
			PSACellInfo lastCell = cellInfo;
			
			foreach (PSACellInfo neighbor in gameGrid.selectedCells)
			{
				if (neighbor.row < lastCell.row)
				{
					lastCell = neighbor;
				}
				else if (neighbor.row == lastCell.row && neighbor.column > lastCell.column)
				{
					lastCell = neighbor;
				}
				neighbor.isSelected = true;
			}
			
			if (gameGrid.selectedCells.Count >= 2)
			{
				lastCell.text = gameGrid.selectedCells.Count.ToString();
				UpdateSelection();
			}
			else if (audioNoSelect)
			{
				ManagerBase<SoundManager>.instance.PlaySound(audioNoSelect, SoundType.FX);
			}
			
			// Simple mode pops the selection one frame after selecting it.
			if (popImmediate)
			{
				yield return null;
				StartCoroutine(ProcessPopCells(cellInfo));
			}
		}
		
		private void UpdateSelection()
		{
			if (gameGrid.selectedCells.Count >= 2 && audioSelect)
			{
				ManagerBase<SoundManager>.instance.PlaySound(audioSelect);
			}
			// Stopping by name only affects a coroutine started by name, which is why both calls
			// use the string form; each new selection restarts the label timer.
			StopCoroutine("ProcessSelection");
			StartCoroutine("ProcessSelection");
		}
		
		private IEnumerator ProcessSelection()
		{
			if (!labelSelection)
			{
				yield break;
			}
			
			if (gameGrid.selectedCells.Count == 0)
			{
				labelSelection.gameObject.SetActive(false);
				yield break;
			}
			
			iTweenDebut debut = labelSelection.GetComponent<iTweenDebut>();
			if (!labelSelection.gameObject.activeSelf)
			{
				labelSelection.gameObject.SetActive(true);
			}
			else
			{
				debut.Show();
			}
			labelSelection.alpha = 1f;
			// The label shows the count and full-group score, for example 4 cells and 80, holds
			// for selectionDelay, then fades linearly over the tween's hideDuration.
			labelSelection.text = String.Format(LocalizationManager.instance.Get("Cell_Selection"), 
				gameGrid.selectedCells.Count, CalculateScore(gameGrid.selectedCells.Count, false).ToString("N0"));

			yield return new WaitForSeconds(selectionDelay);

			Single elapsed = 0f;
			while (elapsed < debut.hideDuration)
			{
				labelSelection.alpha = 1f - elapsed / debut.hideDuration;
				yield return null;
				elapsed += Time.deltaTime;
			}
			labelSelection.alpha = 0f;
		}
		
		public IEnumerator ProcessPopCells(PSACellInfo cellInfo, Boolean ignoreSelection = false)
		{
			gameGrid.ProcessedInput(true, cellInfo);
			Int32 cellCount = 0;
			List<GameCellInfo> selectedCellList;
			if (ignoreSelection)
			{
				selectedCellList = new List<GameCellInfo>();
				selectedCellList.Add(cellInfo);
				gameGrid.ClearSelection();
			}
			else
			{
				gameGrid.SortSelection();
				selectedCellList = new List<GameCellInfo>(gameGrid.selectedCellList);
				gameGrid.ClearSelection();
			}
			// Leaving before mPopping++ keeps the popping counter balanced when there is nothing
			// to pop.
			if (selectedCellList.Count == 0)
			{
				yield break;
			}
			
			mPopping++;

			lastPopCount = selectedCellList.Count;

			if (maxPopCount < lastPopCount)
			{
				maxPopCount = lastPopCount;
				maxPopStarType = cellInfo.starType;
			}
			
			// The pop is recorded for undo before any cell state changes.
			Int32 actionSeq = AddGameAction(selectedCellList);
			
			mPoppingId++;

			PSACellInfo lastCell = null;
			
			foreach (PSACellInfo neighbor in selectedCellList)
			{
				lastCell = neighbor;
				neighbor.lastPop = false;
				neighbor.isPopping = true;
				neighbor.popId = mPoppingId;
			}

			// Marks the final cell of the list, which also anchors new letter cells and is sent
			// with the pop event.
			lastCell.lastPop = true;

			// Cells above and columns to the right are repositioned up front, while popped cells
			// are still flagged isPopping.
			PositionCells(selectedCellList);
			WeatherEffect weather = WeatherEffect.None;

			Single currentTime = Time.time;

			foreach (PSACellInfo neighbor in selectedCellList)
			{
				if (cellCount != 0)
				{
					Single delay;
					if (cellCount <= 16)
					{
						delay = 0.1f;
					}
					else
					{
						delay = Mathf.Clamp(cellDestroyDelay + cellDestroyDelayDelta * (cellCount - 16), cellDestroyDelayRange.x, cellDestroyDelayRange.y);
						
					}
					// currentTime advances by the fixed delay instead of resetting to Time.time,
					// so frame hitches don't stretch the overall sequence.
					while (currentTime + delay > Time.time)
					{
						yield return null;
					}
					currentTime += delay;
				}
				// Cells already in Pop status neither count nor score; the marginal scores of the
				// rest sum to the full group score, for example 5 + 15 + 25 + 35 + 45 = 125 for
				// five cells.
				if (neighbor.cellStatus != GameCellStatus.Pop)
				{
					cellCount++;
					neighbor.popNumber = cellCount;
					if (selectedCellList.Count == 1) 
					{
						neighbor.cellScore = 0;	
					}
					else
					{
						neighbor.cellScore = CalculateScore(cellCount, true);	
					}
					
					if (neighbor.cellType == GameCellType.Letter)
					{
						OpenLetter(neighbor);
					}
					neighbor.cellStatus = GameCellStatus.Pop;   

					if (neighbor.cellScore != 0)
					{
						GameCellScore score = ManagerBase<ObjectCacheManager>.instance.Instantiate(popScoreFX);
						try
						{
							score.popCell = neighbor.cell;
							score.transform.position = neighbor.cell.transform.position;
							score.gameObject.SetActive(true);
							score.score = (Int32)(neighbor.cellScore);
						}
						catch (Exception e)
						{
							Logger.LogException(e);
						}
					}
				}
				// If several weather cells pop together, the last one in the list decides the
				// effect.
				if (neighbor.cellType == GameCellType.Weather)
				{
					weather = neighbor.weather;
				}
			}

			foreach (PSACellInfo neighbor in selectedCellList)
			{
				neighbor.isPopping = false;
			}

			if (ManagerBase<GameManager>.instance.gameMode != GameMode.Simple && cellCount >= letterPopStart) 
			{
				Int32 letterCount = 0;
				for (Int32 indexI = letterPopStart; indexI < cellCount; indexI++)
				{
					if (UnityEngine.Random.Range(0f, 1f) <= letterRate)
					{
						letterCount++;
					}
				}
				gameGrid.MakeLetterCell(letterCount, lastCell.cell.transform, actionSeq);
			}
			
			// A multi-cell pop adds its full score at once. A single cell (ignoreSelection) scores
			// nothing and is marked dirty after 0.1 s.
			if (cellCount > 1)
			{
				gameFactors.AddScore(CalculateScore(cellCount, false), PSAScoreType.Pop, true);
			}
			else
			{
				yield return new WaitForSeconds(0.1f);
				cellInfo.dirty = true;
			}
			
			// Decrements through the popping setter, so the shift-left check runs once no pop is
			// running.
			popping--;

			ManagerBase<EventManagerBase<EventType>>.instance.ThrowEvent(EventType.Game_PopCells, lastCell);

			mProcessingDisplay = true;
			if (weather != WeatherEffect.None)
			{
				weatherDuration = Mathf.Lerp(weatherTimeRange.x, weatherTimeRange.y, (cellCount - weatherCellRange.x) / (weatherCellRange.y - weatherCellRange.x));
				GameFXManager.instance.PlayWeather(weather, weatherDuration, false);
			}

			// Saving and the end check are left to ProcessPlaying rather than done here.
			mNeedSave = true;
			mCheckGameEnd = true;
			mProcessingDisplay = false;
		}
		
		private void PositionCells(List<GameCellInfo> poppingCells)
		{
			List<GameCellInfo> sortedCells = new List<GameCellInfo>(poppingCells);
			// Popped cells are handled from the bottom row up and left to right. For each, the
			// cells above that are not popping drop into the lowest free slot, tagged with the pop
			// they wait for.
			sortedCells.Sort(CompareRowCells);
			
			foreach (PSACellInfo cell in sortedCells)
			{
				PSACellInfo current = cell.upCell;
				PSACellInfo lastCell = null;
				while (current != null && !current.isEmpty)
				{
					lastCell = current.upCell;
					if (!current.isPopping)
					{
						current.waitingPopId = cell.popId;
						current.MoveTo(PSACellInfo.Direction.Down, current.GetDropCell(PSACellInfo.Direction.Down, true));
					}
					current = lastCell;
				}
			}
			
			// Column compaction: the bottom-row cells are sorted so non-empty columns come first
			// in their old order. With column 1 empty, [c0, c1, c2, c3] becomes [c0, c2, c3, c1],
			// and each moved column's whole stack is rewritten into dataArray at its new index.
			List<PSACellInfo> bottomCells = new List<PSACellInfo>();
			Boolean modified = false;
			for (Int32 indexI = 0; indexI < gameGrid.columns; indexI++)
			{
				bottomCells.Add(GetCellInfo(gameGrid.rows - 1, indexI));
			}
			
			bottomCells.Sort(CompareColumnCells);

			for (Int32 indexI = 0; indexI < gameGrid.columns; indexI++)
			{
				PSACellInfo current = bottomCells[indexI];
				if (current.column == indexI)
				{
					continue;
				}
				modified = true;	
				while (current != null)
				{
					current.column = indexI;
					gameGrid.dataArray[current.row, indexI] = current;
					current = current.upCell;
				}
			}
			if (modified)
			{
				gameGrid.RefreshPositions();
			}
		}
		
		private Int32 CompareColumnCells(PSACellInfo c1, PSACellInfo c2)
		{
			// Popping cells count as empty, so a column whose bottom cell is popping sorts to the
			// right; ties keep column order, which makes the result independent of sort stability.
			Boolean empty1 = c1.isEmpty || c1.isPopping;
			Boolean empty2 = c2.isEmpty || c2.isPopping;
			
			if (empty1 == empty2)
			{
				return c1.column - c2.column;
			}
			
			if (empty1)
			{
				return 1;
			}
			
			return -1;
		}
		
		private Int32 CompareRowCells(GameCellInfo cell1, GameCellInfo cell2)
		{
			if (cell1.row == cell2.row)
			{
				return cell1.column - cell2.column;
			}
			
			// Larger row index (lower on the board) first, then left to right.
			return cell2.row - cell1.row;
		}
		
		public void SetDebug(Boolean debug)
		{
			this.debug = debug;
			
			for (Int32 indexI = 0; indexI < gameGrid.rows; indexI++)
			{
				for (Int32 indexJ = 0; indexJ < gameGrid.columns; indexJ++)
				{
					PSACellInfo cellInfo = GetCellInfo(indexI, indexJ);
					if (cellInfo == null)
					{
						continue;
					}
					
					cellInfo.debug = true;
				}
			}
		}
		
		public void GetNeighborCells(PSACellInfo cellInfo, Boolean follower, Int32 count, HashSet<GameCellInfo> cellInfos)
		{
			// A start cell that is not a valid star is not added at all, so the result can stay
			// empty.
			if (!cellInfo.isStar || cellInfo.dirty || cellInfo.starType <= 0)
			{
				return;
			}
			HashSet<GameCellInfo> neighbors = new HashSet<GameCellInfo>();
			cellInfos.Add(cellInfo);	
			if (cellInfo.row != 0)
			{
				CheckCell(cellInfo.starType, GetCellInfo(cellInfo.row - 1, cellInfo.column), follower, count, cellInfos, neighbors);
			}
			
			if (cellInfo.column != 0)
			{
				CheckCell(cellInfo.starType, GetCellInfo(cellInfo.row, cellInfo.column - 1), follower, count, cellInfos, neighbors);
			}
			
			if (cellInfo.row != gameGrid.rows - 1)
			{
				CheckCell(cellInfo.starType, GetCellInfo(cellInfo.row + 1, cellInfo.column), follower, count, cellInfos, neighbors);
			}
			
			if (cellInfo.column != gameGrid.columns - 1)
			{
				CheckCell(cellInfo.starType, GetCellInfo(cellInfo.row, cellInfo.column + 1), follower, count, cellInfos, neighbors);
			}
			
			// Non-follower mode recurses into each newly added neighbor. Because CheckCell skips
			// cells already in the set, each cell is expanded once and the result is the whole
			// 4-connected same-type group.
			if (!follower)
			{
				// find neighbors for first cell only
				foreach (PSACellInfo neighbor in neighbors)
				{
					GetNeighborCells(neighbor, follower, count, cellInfos);	
				}
			}
		}
		
		private void CheckCell(Int32 mateType, PSACellInfo cellInfo, Boolean follower,
			Int32 count, HashSet<GameCellInfo> cellInfos, HashSet<GameCellInfo> neighbors)
		{
			if (cellInfo == null || cellInfo.dirty)
			{
				return;
			}
			
			// While a column shift-left is in progress, cells at or right of that column can't
			// join a group.
			if (gameGrid.leftingColumn != -1 && cellInfo.column >= gameGrid.leftingColumn)
			{
				// ignore column cells that is lefting
				return;
			}
			
			if (cellInfo.cellStatus != GameCellStatus.Normal)
			{
				return;
			}
			
			Boolean added = false;
			
			if (follower)
			{
				
			}
			else if (cellInfo.isStar && cellInfo.starType > 0 && cellInfo.starType == mateType && !cellInfos.Contains(cellInfo))
			{
				added = true;
			}
			
			if (added)
			{
				cellInfos.Add(cellInfo);
				neighbors.Add(cellInfo);
			}
		}

		public void OnOpenOption()
		{
			UIManager.instance.OpenDialog(DialogType.Option);
		}

		public virtual void OnPressEmtpy()
		{
			ClearSelection();

			if (onPreOpenCell != null)
			{
				Boolean canOpen = true;
				foreach (OnPreOpenCell del in onPreOpenCell)
				{
					if (del == null)
					{
						continue;
					}
					del(null, ref canOpen);
					if (!canOpen)
					{
						return;
					}
				}
			}
		}
		
		public virtual void OnPressCell(PSACellInfo cellInfo)
		{
			// Presses are ignored outside Playing, and on dirty, popping or moving cells.
			if (cellInfo.mover)
			{
				return;
			}
			if (status != GameLogicStatus.Playing || cellInfo.dirty)
			{
				return;
			}
			if (cellInfo.isPopping || (cellInfo.cell && cellInfo.cell.isMoving))
			{
				return;
			}
			if (onPreOpenCell != null)
			{
				Boolean canOpen = true;
				foreach (OnPreOpenCell del in onPreOpenCell)
				{
					if (del == null)
					{
						continue;
					}
					del(cellInfo, ref canOpen);
					if (!canOpen)
					{
						return;
					}
				}
			}
			gameGrid.ProcessedInput(false, cellInfo);

			// Convertible letter or weather cells change star type instead of being selected, and
			// the board is re-checked since moves may appear or vanish.
			if ((canChangeStarWeather && cellInfo.cellType == GameCellType.Weather) || (canChangeStarLetter && cellInfo.cellType == GameCellType.Letter))
			{
				ClearSelection();

				// A star type missing from starTypeOrder leaves orderIndex at -1, so the cycle
				// starts from the first entry.
				Int32 orderIndex = -1;
				Int32 orderCount = starTypeOrder.Length;
				for (Int32 indexI = 0; indexI < orderCount; indexI++)
				{
					if (starTypeOrder[indexI] == cellInfo.starType)
					{
						orderIndex = indexI;
						break;
					}
				}
				Int32 newStarType;
				while (true)
				{
					orderIndex = (orderIndex + 1) % orderCount;
					newStarType = starTypeOrder[orderIndex];
					if (newStarType <= maxStarTypes)
					{
						break;
					}
				}
				cellInfo.starType = newStarType;
				mCheckGameEnd = true;
				return;
			}

			if (ManagerBase<GameManager>.instance.gameMode == GameMode.Simple)
			{
				StartCoroutine(ProcessSelectCell(cellInfo, true));
			}
			
			// A press on an already selected cell pops its group; any other press selects the
			// cell's group.
			if (cellInfo.isSelected)
			{
				StartCoroutine(ProcessPopCells(cellInfo));
			}
			else
			{
				StartCoroutine(ProcessSelectCell(cellInfo, false));
			}
		}
		
		#endregion -- METHODS --------------------------------------------------------------------
	}
}
