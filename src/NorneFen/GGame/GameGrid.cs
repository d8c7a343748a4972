/*
 * Provides a board grid whose cells carry an enum status and type. GameGrid adds paused state and
 * serialized settings. GameGridBase checks in Awake that STATUS and TYPE are enums numbered from 0
 * and sizes the per-status and per-type count arrays. In InitData it restores each cell from the
 * cellInfoValues string that PrepareSerialze writes. Configuration entries named rate… or num…
 * become CellConfig objects, which InitCells applies to randomly chosen default cells. While not
 * paused, every cell and mover is updated each frame; the class also keeps a row-major cell
 * selection and a ring of back objects around the board.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NorneFen.GGame
{
	public abstract class GameGrid : NorneFen.UI.UIGrid, ISerializableContainer
	{
		bool mPaused;
		[DataSerializable]
		public bool scaleCells;
		[DataSerializable]
		public float cellScale;
		string mCellInfoValues;
		[DataSerializable]
		public bool clearSpareItems;

		public abstract bool IsVoidCell(int row, int column);

		public abstract void PrepareSerialze(string tag);
		public abstract bool ParseCustomConfiguration(string configName,
		                                              string configValue, string tag);
		public abstract void ScaleCells();

		public abstract void InitCells();
		public abstract void PauseGame(bool pause);


		//==== properties ====
		[DataObservable]
		public bool paused
		{
			get { return mPaused; }
			set
			{
				// Publishes the change so observers of "paused" refresh.
				mPaused = value;
				UpdateData("paused", value);
			}
		}
		
		/// <summary>
		/// Holds the saved cell string between PrepareSerialze and InitData, which empties it after
		/// restoring.
		/// </summary>
		[DataSerializable]
		public string cellInfoValues
		{
			get { return mCellInfoValues; }
			set { mCellInfoValues = value; }
		}
	}

	public abstract class GameGridBase <STATUS, TYPE> : GameGrid
		where STATUS : struct, IComparable, IConvertible, IFormattable
		where TYPE : struct, IComparable, IConvertible, IFormattable
	{
		/// <summary>
		/// One configured cell variant parsed from a configuration name. rate, a fraction of the
		/// default cells, or num, a fixed count that overrides rate when nonzero, decides how many
		/// cells InitCells gives it.
		/// </summary>
		public class CellConfig
		{
			public STATUS cellStatus;
			public int subStatus = -1;
			public TYPE cellType;
			public int subType = -1;
			public int stackCount = 1;

			public bool predefined;

			public string[] configs;
			public int optionIndex = -1;
			public float rate;
			public int num;

			public CellConfig() {}
			public CellConfig(STATUS s, TYPE t) { cellStatus = s; cellType = t; }
			public static CellConfig NewSimple(STATUS s, TYPE t)
			{	return new CellConfig(s, t);		}

			/// <summary>
			/// Copies status, type, sub values and stack count, links the cell back to this config,
			/// then hands configs and optionIndex to the cell's OnParse.
			/// </summary>
			public void Apply(GameCellInfoBase<STATUS, TYPE> cellInfo)
			{
				cellInfo.cellStatus = cellStatus;
				cellInfo.subStatus  = subStatus;
				cellInfo.cellType   = cellType;
				cellInfo.subType    = subType;
				cellInfo.stackCount = stackCount;
				cellInfo.cellConfig = this;

				cellInfo.OnParse(configs, optionIndex);
			}

		}
		

		public GameLogic gameLogic;
		public GameCellManager gameCellManager;
		public GameCellManagerBase<STATUS, TYPE> cellManager
		{	get { return gameCellManager as GameCellManagerBase<STATUS, TYPE>;	}	}
		
		public Vector2 boardSize = new Vector2(665, 665);
		protected Vector2 mItemOriginSize;
		public Vector2 itemOriginSize
		{	get { return mItemOriginSize; }	}
		
		/// <summary>
		/// Indexed by enum value; sized in Awake and zeroed in InitData.
		/// </summary>
		[NonSerialized]
		public int[] cellStatusCounts;
		[NonSerialized]
		public int[] cellTypeCounts;
		[NonSerialized]
		public int[,] cellCounts;

		[NonSerialized]
		public List<CellConfig> cellConfigs = new List<CellConfig>();
		public STATUS initCellStatus;
		public TYPE initCellType;

		public HashSet<GameCellInfoBase<STATUS, TYPE>> selectedCells =
			new HashSet<GameCellInfoBase<STATUS, TYPE>>();
		public List<GameCellInfoBase<STATUS, TYPE>> selectedCellList =
			new List<GameCellInfoBase<STATUS, TYPE>>();

		/// <summary>
		/// Pool of cells still eligible for random configuration in InitCells; mDefaultCellCount
		/// records its size before any cell is removed.
		/// </summary>
		protected List<GameCellInfoBase<STATUS, TYPE>> mDefaultCells =
			new List<GameCellInfoBase<STATUS, TYPE>>();
		protected int mDefaultCellCount;

		protected List<GameCellBack> mGameCellBacks = new List<GameCellBack>();

		public bool updateCellsReverse;

		public string[] statusNames;
		public string[] typeNames;

		
		protected override void Awake()
		{
			base.Awake();
			
			mItemOriginSize = itemSize;

			// Failures are only logged and execution continues. Enum values serve as array indexes
			// and index i is cast back to an enum, so both enums must be numbered 0, 1, 2…
			if(!typeof(STATUS).IsEnum || !typeof(TYPE).IsEnum)
				Logger.LogException(new Exception("NorneFen.GG.GameGrid.Awake() error : " +
				                                  "STATUS or TYPE is not enum !!!"));

			var _Statuses = Enum.GetValues(typeof(STATUS));
			for(int i = 0; i < _Statuses.Length; ++i)
			{
				if((int)_Statuses.GetValue(i) != i)
					Logger.LogException(new Exception("NorneFen.GG.GameGrid.Awake() error : " +
					                                  "STATUS is not sequential !!!"));
			}
			var _Types = Enum.GetValues(typeof(TYPE));
			for(int i = 0; i < _Types.Length; ++i)
			{
				if((int)_Types.GetValue(i) != i)
					Logger.LogException(new Exception("NorneFen.GG.GameGrid.Awake() error : " +
					                                  "TYPE is not sequential !!!"));
			}
			statusNames = Enum.GetNames(typeof(STATUS));
			typeNames = Enum.GetNames(typeof(TYPE));


			cellStatusCounts = new int[statusNames.Length];
			cellTypeCounts = new int[typeNames.Length];
			cellCounts = new int[statusNames.Length, typeNames .Length];
		}

		protected override void Update()
		{
			base.Update();
			if(!paused)
				UpdateCells();
		}

		public override Vector3 GetOriginPositionOffset(int row, int col)
		{
			// Each row sits 0.1 lower on z (row 3 at -0.3), separating rows in depth.
			return new Vector3(0, 0, row * -0.1f);
		}

		public override void InitData()
		{
			// Counts are zeroed before base.InitData runs.
			System.Array.Clear(cellStatusCounts, 0, cellStatusCounts.Length);
			System.Array.Clear(cellTypeCounts, 0, cellTypeCounts.Length);
			System.Array.Clear(cellCounts, 0, cellCounts.Length);

			base.InitData();

			string[] cellInfoTokens = null;
			if(!string.IsNullOrEmpty(cellInfoValues))
			{
				// Line breaks are stripped, and '|' separates one token per cell position, read
				// row by row.
				cellInfoTokens = cellInfoValues.Replace("\n", string.Empty)
					.Replace("\r", string.Empty).Split('|');
			}
			
			int cellSN = 0;
			for(int r = 0; r < rows; ++r)
			{
				for(int c = 0; c < columns; ++c)
				{
					// cellSN advances for every position, null cells included, so tokens stay
					// aligned with positions. Extra tokens are ignored, and missing ones leave
					// cells as they are.
					if(cellInfoTokens != null && cellSN < cellInfoTokens.Length)
					{
						// includeVoid true lets void cells be restored too.
						GameCellInfoBase<STATUS, TYPE> _SavedCellInfo = GetCellInfo(r, c, true);
						if(_SavedCellInfo != null)
							_SavedCellInfo.Parse(cellInfoTokens[cellSN]);
					}
					
					++cellSN;
				}
			}
			// Cleared so the saved state is applied only once.
			cellInfoValues = string.Empty;
		}
		
		public override void InitList()
		{
			base.InitList();
			
			InitCellBacks();
		}
		
		protected override void OnPreInitList()
		{
			base.OnPreInitList();
			
			// Every non-null cell starts at the origin position of its row and column.
			foreach(GameCellInfoBase<STATUS, TYPE> cellInfo in mDataArray)
			{
				if(cellInfo != null)
				{
					cellInfo.currentPosition = GetOriginPosition(cellInfo.row, cellInfo.column);
				}
			}
		}

		public override void ClearList()
		{
			base.ClearList(clearSpareItems);
			mDefaultCells.Clear();
			
			ClearCellBacks();
		}



		public override void PrepareSerialze(string tag)
		{
			// Only the PLAY tag stores cell state.
			if(tag != GameDataType.PLAY)
				return;

			cellInfoValues = string.Empty;
			
			for(int r = 0; r < rows; r++)
			{
				// Each row starts with a line break, and each cell, even a null one, ends with " |
				// ", matching InitData's split. Example 2×2: "\nA | B | \nC | D | " becomes "A ",
				// " B ", " C ", " D " plus a trailing " ", and the first four tokens are used.
				cellInfoValues += "\n";
				for(int c = 0; c < columns; c++)
				{
					GameCellInfoBase<STATUS, TYPE> _SaveCellInfo = GetCellInfo(r, c, true);
					if(_SaveCellInfo != null)
						cellInfoValues += _SaveCellInfo.ToSaveString();
					cellInfoValues += " | ";
				}
			}
		}
		public override bool ParseCustomConfiguration(string configName,
		                                              string configValue, string tag)
		{
			return ParseConfigurations(configName, configValue);
		}

		public override void ScaleCells()
		{
			if(!scaleCells)
				return;

			// A cellScale of 0 fits the larger dimension into boardSize, so a 7×5 grid gets 665 /
			// 7 = 95 per cell. Otherwise the original item size is multiplied by cellScale.
			if(cellScale == 0)
				itemSize = boardSize / Mathf.Max(rows, columns);
			else
				itemSize = mItemOriginSize * cellScale;

			if(mTemplateTransform != null)
			{
				// The template scale is the ratio of new to original size; z follows x only when
				// scaling is uniform and stays 1 otherwise.
				Vector3 _ItemTemplateScale = new Vector3(
					itemSize.x / mItemOriginSize.x,
					itemSize.y / mItemOriginSize.y, 1);
				if(_ItemTemplateScale.x == _ItemTemplateScale.y)
					_ItemTemplateScale.z = _ItemTemplateScale.x;
				mTemplateTransform.localScale = _ItemTemplateScale;
			}

			if(backTemplate != null)
				backTemplate.transform.localScale = mTemplateTransform.localScale;
		}

		public override void InitCells()
		{
			mDefaultCells.Clear();
			
			for(int r = 0; r < rows; r++)
			{
				for(int c = 0; c < columns; c++)
				{
					GameCellInfoBase<STATUS, TYPE> _CellInfo = GetCellInfo(r, c);

					if(_CellInfo == null)
						continue;

					// Only cells having both the initial type and the initial status, and no
					// predefined config, enter the random pool.
					if(_CellInfo.cellType.CompareTo(initCellType) == 0)
					{
						if(_CellInfo.cellStatus.CompareTo(initCellStatus) == 0)
						{
							if(_CellInfo.cellConfig == null || !_CellInfo.cellConfig.predefined)
								mDefaultCells.Add(GetCellInfo(r, c));
						}
					}
				}
			}
			
			mDefaultCellCount = mDefaultCells.Count;
			
			foreach(CellConfig _CellConfig in cellConfigs)
			{
				// The rate uses the pool size before any config took cells, while the check below
				// uses what remains, so configs are served in list order. Example: 40 default
				// cells and rate 0.25 give 10 cells; a nonzero num replaces that count.
				int _ConfigCellCount = (int)(mDefaultCellCount * _CellConfig.rate);
				
				if(_CellConfig.num != 0)
					_ConfigCellCount = _CellConfig.num;

				if(_ConfigCellCount > mDefaultCells.Count)
					throw new Exception("GameGrid.InitCells() error :" +
					                    " cell rate exceeds total cell counts !!!");
				
				for(; _ConfigCellCount > 0; --_ConfigCellCount)
				{
					// Random choice without replacement: each picked cell leaves the pool.
					int _Pos = UnityEngine.Random.Range(0, mDefaultCells.Count);

					GameCellInfoBase<STATUS, TYPE> _CellInfo = mDefaultCells[_Pos];

					_CellConfig.Apply(_CellInfo);
					
					mDefaultCells.RemoveAt(_Pos);
				}
			}
			
			// Only cells left unconfigured get PostInitItem here.
			foreach(GameCellInfoBase<STATUS, TYPE> _CellInfo in mDefaultCells)
				_CellInfo.PostInitItem();

		}

		public virtual void ProcessedInput(bool isTouch, GameCellInfoBase<STATUS, TYPE> cellInfo)
		{
			// Touches go to every grid cell and every mover's cell; gameLogic receives both touch
			// and non-touch input.
			if(isTouch)
			{
				foreach(GameCellInfoBase<STATUS, TYPE> _CellInfo in dataArray)
				{
					if(_CellInfo != null)
						_CellInfo.ProcessedTouch(cellInfo);
				}
				
				foreach(GameCellBase<STATUS, TYPE> _Mover in mMovers)
				{
					if(_Mover != null)
						_Mover.cellInfo.ProcessedTouch(cellInfo);
				}
			}
			
			if(gameLogic)
				gameLogic.ProcessedInput(isTouch, cellInfo);
		}

		public virtual void ResetConfigurations()
		{
			cellConfigs.Clear();
		}

		public override void PauseGame(bool pause)
		{
			// Repeated calls with the same state are ignored, and pausing also blocks input
			// through ignoreInput.
			if(paused == pause)
				return;
			
			paused = pause;

			ignoreInput = pause;
		}

		public override bool IsVoidCell(int row, int column)
		{
			return GetCellInfo(row, column, false) == null;
		}

		public GameCellInfoBase<STATUS, TYPE> GetCellInfo(int row, int column)
		{
			return GetCellInfo(row, column, false);
		}

		public GameCellInfoBase<STATUS, TYPE> GetCellInfo(int row, int column, bool includeVoid)
		{
			// Out-of-range coordinates or a missing data array give null; void cells give null
			// unless includeVoid is set.
			if(row < 0 || column < 0 || row >= rows || column >= columns)
				return null;
			
			if(mDataArray == null)
				return null;
			
			GameCellInfoBase<STATUS, TYPE> _Data =
				mDataArray[row, column] as GameCellInfoBase<STATUS, TYPE>;

			if(_Data != null && _Data.isVoid && !includeVoid)
				return null;

			return _Data;
		}
		
		public int CellCount(STATUS cellStatus)
		{
			// Enum values index the count arrays directly.
			return cellStatusCounts[(int)(object)cellStatus];
		}

		public int CellCount(TYPE cellType)
		{
			return cellTypeCounts[(int)(object)cellType];
		}

		public int CellCount(STATUS cellStatus, TYPE cellType)
		{
			return cellCounts[(int)(object)cellStatus, (int)(object)cellType];
		}

		public void SelectCell(GameCellInfoBase<STATUS, TYPE> cellInfo)
		{
			// A cell that is not yet flagged is only flagged here. The set is filled directly only
			// when the flag is already on but the cell is missing from the set.
			if(!cellInfo.isSelected)
				cellInfo.isSelected = true;
			else if (!selectedCells.Contains(cellInfo))
				selectedCells.Add(cellInfo);
		}

		public void UnselectCell(GameCellInfoBase<STATUS, TYPE> cellInfo)
		{
			// Mirror of SelectCell: clears the flag if it is set, otherwise removes a set entry
			// that is still present.
			if(cellInfo.isSelected)
				cellInfo.isSelected = false;
			else if (selectedCells.Contains(cellInfo))
				selectedCells.Remove(cellInfo);
		}

		public void ClearSelection()
		{
			// Iterates a copy, so changes to selectedCells made while flags are cleared cannot
			// break the loop.
			var _SelectedCells = new HashSet<GameCellInfoBase<STATUS, TYPE>>(selectedCells);
			foreach(GameCellInfoBase<STATUS, TYPE> _CellInfo in _SelectedCells)
				_CellInfo.isSelected = false;
			selectedCells.Clear();
			selectedCellList.Clear();
		}

		public void SortSelection()
		{
			selectedCellList.Clear();
			foreach(GameCellInfoBase<STATUS, TYPE> _CellInfo in selectedCells)
				selectedCellList.Add(_CellInfo);
			// Row-major order: by row, then by column.
			selectedCellList.Sort(new Comparison<GameCellInfoBase<STATUS, TYPE>>(ComparisonCellInfo));
		}

		int ComparisonCellInfo(GameCellInfoBase<STATUS, TYPE> x, GameCellInfoBase<STATUS, TYPE> y)
		{
			if(x.row != y.row)
				return x.row - y.row;

			return x.column - y.column;
		}


		public bool TryParseCellStatus(string statusName, string prefix, ref STATUS cellStatus)
		{
			// Every occurrence of prefix is removed before matching.
			if(prefix != string.Empty)
				statusName = statusName.Replace(prefix, string.Empty);
			
			// Matching is by prefix. An empty name or any start of "Default", such as "D", yields
			// initCellStatus and is checked before the enum names. Otherwise the first enum name,
			// in value order, that starts with the token is chosen.
			if("Default".StartsWith(statusName))
			{
				cellStatus = initCellStatus;
				return true;
			}
			
			for(int i = 0; i < statusNames.Length; ++i)
			{
				if(statusNames[i].StartsWith(statusName))
				{
					cellStatus = (STATUS)(object)i;
					return true;
				}
			}
			return false;
		}

		public bool TryParseCellType(string typeName, string prefix, ref TYPE cellType)
		{
			if(prefix != string.Empty)
				typeName = typeName.Replace(prefix, string.Empty);
			
			// Same prefix rules as TryParseCellStatus.
			if("Default".StartsWith(typeName))
			{
				cellType = initCellType;
				return true;
			}
			
			for(int i = 0; i < typeNames.Length; ++i)
			{
				if(typeNames[i].StartsWith(typeName))
				{
					cellType = (TYPE)(object)i;
					return true;
				}
			}
			return false;
		}

		public bool TryParseCellType(string typeName, ref TYPE cellType, ref int subType)
		{
			var _TypeTokens = typeName.Split(':');

			if(!TryParseCellType(_TypeTokens[0], string.Empty, ref cellType))
				return false;

			// "Name:3" gives subType 3, while no colon or more than one gives -1. A non-numeric
			// suffix makes int.Parse throw.
			subType = _TypeTokens.Length == 2 ? int.Parse(_TypeTokens[1]) : -1;

			return true;
		}

		public bool TryParseCellConfig(string cellName, out string[] configs,
		                               out STATUS cellStatus, out int subStatus,
		                               out TYPE cellType, out int subType,
		                               out int stackCount, out int optionIndex)
		{
			bool _StatusParsed = false;
			bool _TypeParsed = false;
			bool _StackParsed = false;
			
			// Segments split on '/' fill the status, type and Stack:n slots in that order, each
			// slot tried once. A segment that fits none of the remaining slots becomes optionIndex
			// and ends the scan. Example: "A:2/B/Stack:3/x", with A a status and B a type, gives
			// subStatus 2, stackCount 3 and optionIndex 3.
			configs = cellName.Split('/');
			
			cellStatus = initCellStatus;
			subStatus = -1;
			cellType = initCellType;
			subType = -1;
			stackCount = 1;
			optionIndex = -1;
			
			for(int i = 0; i < configs.Length; ++i)
			{
				var _NameTokens = configs[i].Split(':');
				
				if(!_StatusParsed)
				{
					_StatusParsed = true;
					// A failed status match falls through, so the same segment is then tried as a
					// type.
					if(!TryParseCellStatus(_NameTokens[0], string.Empty, ref cellStatus))
						cellStatus = initCellStatus;
					else
					{
						if(_NameTokens.Length == 2)
							subStatus = int.Parse(_NameTokens[1]);
						continue;
					}
				}
				
				if(!_TypeParsed)
				{
					_TypeParsed = true;
					
					if(!TryParseCellType(_NameTokens[0], string.Empty, ref cellType))
						cellType = initCellType;
					else
					{
						if(_NameTokens.Length == 2)
							subType = int.Parse(_NameTokens[1]);
						continue;
					}
				}
				
				if(!_StackParsed)
				{
					_StackParsed = true;
					if(_NameTokens[0] == "Stack" && _NameTokens.Length == 2)
					{
						stackCount = int.Parse(_NameTokens[1]);
						continue;
					}
				}
				
				optionIndex = i;
				break;
			}
			
			// Fails only when the first segment fits no slot; an unmatched later segment is
			// accepted as the start of the options.
			if(optionIndex == 0)
				return false;
			
			return true;
		}

		public CellConfig TryParseCellConfig(string cellName)
		{
			CellConfig _CellConfig = new CellConfig();

			if(!TryParseCellConfig(cellName, out _CellConfig.configs,
			                       out _CellConfig.cellStatus,
			                       out _CellConfig.subStatus,
			                       out _CellConfig.cellType, out _CellConfig.subType,
			                       out _CellConfig.stackCount, out _CellConfig.optionIndex))
				return null;
			
			return _CellConfig;
		}

		public bool ParseConfigurations(string configName, string configValue)
		{
			// Replace removes every occurrence of the keyword, not only the prefix. rate values
			// parse with the invariant culture, while num values use int.Parse with the current
			// culture.
			if(configName.StartsWith("rate"))
			{
				CellConfig _CellConfig = TryParseCellConfig(configName.Replace("rate", string.Empty));
				if(_CellConfig != null)
				{
					_CellConfig.rate = float.Parse(configValue,
						System.Globalization.CultureInfo.InvariantCulture);
					cellConfigs.Add(_CellConfig);
					return true;
				}
			}
			else if(configName.StartsWith("num"))
			{
				CellConfig _CellConfig = TryParseCellConfig(configName.Replace("num", string.Empty));

				if(_CellConfig != null)
				{
					_CellConfig.num = int.Parse(configValue);
					cellConfigs.Add(_CellConfig);
					return true;
				}

			}
			
			// Reached when no keyword matches or the cell name fails to parse, so subclasses can
			// handle the entry in ParseCustomConfig.
			return ParseCustomConfig(configName, configValue);
		}

		protected virtual bool ParseCustomConfig(string configName, string configValue)
		{
			return false;
		}


		void UpdateCells()
		{
			if(dataArray != null)
			{
				// updateCellsReverse walks from the last row and column back to the first; movers
				// are updated after all grid cells.
				if(updateCellsReverse)
				{
					for(int r = rows - 1; r >= 0; --r)
					{
						for(int c = columns - 1; c >= 0; --c)
						{
							GameCellInfoBase<STATUS, TYPE> _CellInfo = dataArray[r, c] as GameCellInfoBase<STATUS, TYPE>;
							if(_CellInfo != null)
								_CellInfo.Update();
							
						}
					}
				}
				else
				{
					foreach(GameCellInfoBase<STATUS, TYPE> cellInfo in dataArray)
					{
						if(cellInfo != null)
							cellInfo.Update();
						
					}
				}

				foreach(GameCellBase<STATUS, TYPE> _Mover in mMovers)
				{
					if(_Mover != null)
						_Mover.cellInfo.Update();
				}
			}
		}

		void ClearCellBacks()
		{
			foreach(GameCellBack cellBack in mGameCellBacks)
			{
				// Backs are returned to the object cache instead of being destroyed.
				ManagerBase<ObjectCacheManager>.instance.Return(cellBack.gameObject);
			}
			mGameCellBacks.Clear();
		}
		
		void InitCellBacks()
		{
			ClearCellBacks();
			// Only a GameCellBack template produces backs.
			if(backTemplate as GameCellBack == null)
				return;

			// Builds a ring just outside the board: left (column -1) and right (column columns)
			// for each row, then top (row -1) and bottom (row rows) from column -1 to columns,
			// corners included. A 3×4 grid gets 6 + 12 = 18 backs.
			for(int r = 0; r < rows; ++r)
			{
				GameCellBack _Back = ManagerBase<ObjectCacheManager>.instance
					.Instantiate<GameCellBack>(backTemplate as GameCellBack);
				InitItemBack(_Back, r, -1);
				mGameCellBacks.Add(_Back);

				_Back = ManagerBase<ObjectCacheManager>.instance
					.Instantiate<GameCellBack>(backTemplate as GameCellBack);
				InitItemBack(_Back, r, columns);
				mGameCellBacks.Add(_Back);
			}
			
			for(int c = -1; c <= columns; ++c)
			{
				GameCellBack _Back = ManagerBase<ObjectCacheManager>.instance
					.Instantiate<GameCellBack>(backTemplate as GameCellBack);
				InitItemBack(_Back, -1, c);
				mGameCellBacks.Add(_Back);

				_Back = ManagerBase<ObjectCacheManager>.instance
					.Instantiate<GameCellBack>(backTemplate as GameCellBack);
				InitItemBack(_Back, rows, c);
				mGameCellBacks.Add(_Back);
			}
		}

	}

}
