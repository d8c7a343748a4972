/*
 * Holds the state of one game cell: a STATUS value, a TYPE value, one sub-value per status in
 * subStatuses and one per type in subTypes, plus selection, position, stack count and text. The
 * status and type setters ignore unchanged values and record the previous value. They also keep
 * the grid's per-status, per-type and combined counters in step, run an overridable hook and the
 * optional callback, and then redraw the linked view through UpdateCell. InitItem sizes the
 * sub-value arrays before InitCell reads them. A subtype of -1 is filled at random from the cell
 * manager's range for the type, when such a range exists.
 */
using System;
using UnityEngine;
using NorneFen.UI;
using NorneFen.Util;

namespace NorneFen.GGame
{
	public abstract class GameCellInfo : UIGridItemData
	{
		public abstract int subStatus { get; set; }
		public abstract int subType { get; set; }
		public abstract bool isVoid { get; }
		public abstract bool isEmpty { get; }
		public abstract GameCell gameCell { get; }
	}
	
	[Serializable]
	public abstract class GameCellInfoBase<STATUS, TYPE> : GameCellInfo where STATUS : struct, IComparable, IConvertible, IFormattable where TYPE : struct, IComparable, IConvertible, IFormattable
	{
		public GameGridBase<STATUS, TYPE>.CellConfig cellConfig;
		
		public GameGridBase<STATUS, TYPE> gameGrid
		{
			get { return mGrid as GameGridBase<STATUS, TYPE>; }
		}
	
		public override GameCell gameCell
		{
			get { return gridItem as GameCell; }
		}
		
		public GameCellBase<STATUS, TYPE> cell
		{
			get { return gridItem as GameCellBase<STATUS, TYPE>; }
		}
	
		public Action<GameCellInfo, STATUS> onChangeStatus;
		STATUS mCellStatus;
		STATUS mOldCellStatus;
		[JSONField("0")]
		public STATUS cellStatus
		{
			get { return mCellStatus; }
			set
			{
				// Comparison goes through IComparable, since the generic enum has no equality
				// operator. Assigning the current status raises no events and leaves the counters
				// unchanged.
				if(value.CompareTo(mCellStatus) == 0)
					return;

				var oldCellStatus = mCellStatus;
				mCellStatus = value;
				ChangeStatus(oldCellStatus);
			}
		}

		public int cellStatusInt
		{
			// Unboxing the enum to int requires its underlying type to be int. The result indexes
			// subStatuses and the grid's counters.
			get { return (int)(object)cellStatus; }
		}
		
		public STATUS oldCellStatus
		{
			get { return mOldCellStatus; }
		}

		public Action<GameCellInfo, TYPE> onChangeType;
		TYPE mCellType;
		TYPE mOldCellType;
		[JSONField("0")]
		public TYPE cellType
		{
			get { return mCellType; }
			set
			{
				if(value.CompareTo(mCellType) == 0)
					return;

				var oldCellType = mCellType;
				mCellType = value;
				ChangeType(oldCellType);
			}
		}

		public TYPE oldCellType
		{
			get { return mOldCellType; }
		}

		[JSONField("0")]
		public int[] subStatuses;
		int mOldSubStatus = -1;

		public override int subStatus
		{
			// Reads the slot for the current status, so changing cellStatus switches which
			// sub-value is seen; -1 marks an unset slot.
			get { return subStatuses[cellStatusInt]; }
			set
			{
				if(value == subStatuses[cellStatusInt])
					return;

				int oldSubStatus = subStatuses[cellStatusInt];
				subStatuses[cellStatusInt] = value;
				ChangeSubStatus(oldSubStatus);
			}
		}

		[JSONField("0")]
		public int[] subTypes;
		public int cellTypeInt
		{
			get { return (int)(object)cellType; }
		}

		public int oldSubStatus
		{
			get { return mOldSubStatus; }
		}
		
		int mOldSubType = -1;
		public override int subType
		{
			get { return subTypes[cellTypeInt]; }
			set
			{
				if(value == subTypes[cellTypeInt])
					return;

				int oldSubType = subTypes[cellTypeInt];
				subTypes[cellTypeInt] = value;
				ChangeSubType(oldSubType);
			}
		}
		
		public int oldSubType
		{
			get { return mOldSubType; }
		}

		bool mIsSelected = false;
		public bool isSelected
		{
			get { return mIsSelected; }
			set
			{
				// This registers the cell with the grid, then redraws, then tells the view; all
				// three steps run even when the value is unchanged.
				mIsSelected = value;
				if(mIsSelected)
					gameGrid.SelectCell(this);
				else
					gameGrid.UnselectCell(this);
				
				UpdateCell();
				if(cell)
					cell.OnSelectItem(mIsSelected);
			}
		}

		protected Vector3 mCurrentPosition;
		float mPositionUpdated = 0;
		public virtual Vector3 currentPosition
		{
			get { return mCurrentPosition; }
			set
			{
				if(mCurrentPosition == value)
					return;
				mCurrentPosition = value;
				if(cell)
				{
					// With positionUpdateTime 0 the view moves at once. Otherwise a countdown
					// starts, and later changes made while it runs only update the target without
					// restarting it.
					if(cell.positionUpdateTime == 0)
						cell.cachedTransform.localPosition = mCurrentPosition;
					else if(mPositionUpdated == 0)
						mPositionUpdated = cell.positionUpdateTime;
				}
			}
		}

		/// <summary>
		/// Sets both the stored position and the view position immediately, skipping the equality
		/// check and any delay. A countdown that is already running still applies the same value
		/// when it ends.
		/// </summary>
		public Vector3 forcePosition
		{
			set
			{
				mCurrentPosition = value;
				if(cell)
					cell.cachedTransform.localPosition = mCurrentPosition;
			}
		}

		protected int mStackCount = 1;
		public int stackCount
		{
			get { return mStackCount; }
			set
			{
				mStackCount = value;
				UpdateCell();
			}
		}

		protected string mText = string.Empty;
		public string text
		{
			get { return mText; }
			set
			{
				mText = value;
				UpdateCell();
			}
		}

		public virtual void Update()
		{
			// While a countdown runs, it drops by deltaTime and snaps the view to currentPosition
			// on reaching 0; for example, 0.25 with 0.1 s frames goes 0.15, 0.05, 0. With no
			// countdown, if other code has moved the view, its position is copied back into the
			// record.
			if(mPositionUpdated != 0)
			{
				mPositionUpdated = Mathf.Max(0, mPositionUpdated - Time.deltaTime);
				if(mPositionUpdated == 0 && cell)
					cell.transform.localPosition = currentPosition;
			}
			else if(cell && cell.cachedTransform.localPosition != mCurrentPosition)
				mCurrentPosition = cell.cachedTransform.localPosition;
		}
		
		public virtual void ProcessedTouch(GameCellInfo cellInfo)
		{
		}

		public virtual bool OnParse(string[] fields, int optionIndex)
		{
			return true;
		}

		protected virtual void OnUpdateCell()
		{
		}

		protected void UpdateCell()
		{
			OnUpdateCell();
			if(cell)
				cell.UpdateCell();
		}

		protected virtual void OnChangeStatus(STATUS oldStatus)
		{
		}

		void ChangeStatus(STATUS oldStatus)
		{
			// oldCellStatus reports the previous status only while the hooks and callbacks run;
			// afterwards it is reset to the current status.
			mOldCellStatus = oldStatus;
			mOldSubStatus = subStatus;
			// When mover is false and a grid exists, one unit moves from the old status's counters
			// to the new status's counters, so the grid totals stay the same.
			if(!mover && gameGrid != null)
			{
				gameGrid.cellStatusCounts[(int)(object)oldStatus]--;
				gameGrid.cellStatusCounts[cellStatusInt]++;
				gameGrid.cellCounts[(int)(object)oldStatus, cellTypeInt]--;
				gameGrid.cellCounts[cellStatusInt, cellTypeInt]++;
			}
			OnChangeStatus(oldStatus);
			if(onChangeStatus != null)
				onChangeStatus(this, oldStatus);
			UpdateCell();
			mOldCellStatus = cellStatus;
		}
		
		protected virtual void OnChangeType(TYPE oldType)
		{
		}

		void ChangeType(TYPE oldType)
		{
			mOldCellType = oldType;
			mOldSubType = subType;
			if(!mover && gameGrid != null)
			{
				gameGrid.cellTypeCounts[(int)(object)oldType]--;
				gameGrid.cellTypeCounts[cellTypeInt]++;
				gameGrid.cellCounts[cellStatusInt, (int)(object)oldType]--;
				gameGrid.cellCounts[cellStatusInt, cellTypeInt]++;
			}
			OnChangeType(oldType);
			if(onChangeType != null)
				onChangeType(this, oldType);
			UpdateCell();
			mOldCellType = cellType;
			// This runs after the hooks, so a new type whose subtype slot is -1 gets a random
			// subtype. That assignment goes through the subType setter and its own events.
			ApplyRandomType();
		}
		
		protected virtual void OnChangeSubStatus(int oldStatus)
		{
		}

		protected void ChangeSubStatus(int oldStatus)
		{
			mOldSubStatus = oldStatus;
			OnChangeSubStatus(oldStatus);
			UpdateCell();
			mOldSubStatus = subStatus;
		}
	
		protected virtual void OnChangeSubType(int oldType)
		{
		}

		protected void ChangeSubType(int oldType)
		{
			mOldSubType = oldType;
			// Called before the hook, so assigning -1 is replaced at once by a random value when
			// the type has a random range.
			ApplyRandomType();
			OnChangeSubType(oldType);
			UpdateCell();
			mOldSubType = subType;
		}
		
		protected override void InitItem()
		{
			// The arrays are sized from the grid's name lists and filled with -1 before InitCell,
			// which reads subStatus and subType through them.
			subStatuses = new int[gameGrid.statusNames.Length];
			subTypes = new int[gameGrid.typeNames.Length];
			for(int i = 0; i < subStatuses.Length; i++)
				subStatuses[i] = -1;
			for(int i = 0; i < subTypes.Length; i++)
				subTypes[i] = -1;

			base.InitItem();

			InitCell(mGrid as GameGridBase<STATUS, TYPE>);
		}

		public virtual void PostInitItem()
		{
			ApplyRandomType();
		}

		protected virtual void OnInitCell()
		{
		}

		/// <summary>
		/// Writes the fields directly instead of going through the setters, so no hooks or
		/// callbacks run. The grid counters count this cell once, unless mover is true.
		/// </summary>
		public void InitCell(GameGridBase<STATUS, TYPE> gameGrid)
		{
			mCellStatus = gameGrid.initCellStatus;
			mOldCellStatus = mCellStatus;
			mOldSubStatus = subStatus;
			mCellType = gameGrid.initCellType;
			mOldCellType = mCellType;
			mOldSubType = subType;
			if(!mover)
			{
				gameGrid.cellStatusCounts[cellStatusInt]++;
				gameGrid.cellTypeCounts[cellTypeInt]++;
				gameGrid.cellCounts[cellStatusInt, cellTypeInt]++;
			}
			OnInitCell();
		}

		public string ToSaveString()
		{
			// Example: status A with an unset sub-status, and type B with subtype 2, gives
			// "A:-1/B:2".
			return string.Format("{0}:{1}/{2}:{3}",
				cellStatus.ToString(),
				subStatus.ToString(),
				cellType.ToString(),
				subType.ToString());
		}
		
		public bool Parse(string str)
		{
			// Returns false and leaves the cell unchanged when the grid cannot parse the text.
			// Otherwise the parsed config is stored, marked predefined and applied.
			str = str.Trim();
			cellConfig = gameGrid.TryParseCellConfig(str);
			if(cellConfig == null)
				return false;
			cellConfig.predefined = true;
			cellConfig.Apply(this);
			return true;
		}
		
		protected int ParseSubString(string str)
		{
			// Accepts a number, or else the first type name that starts with str, searched in
			// typeNames order. An empty str matches index 0 if any name exists; no match throws.
			int i = -1;
			if(int.TryParse(str, out i))
				return i;
			for(i = 0; i < gameGrid.typeNames.Length; i++)
			{
				if(gameGrid.typeNames[i].StartsWith(str))
					return i;
			}
			throw new Exception("GameCellInfo.ParseSubString() error : can't parse '" + str + "'");
		}
		
		void ApplyRandomType()
		{
			// Only unset subtypes are filled. Random.Range with int arguments excludes the upper
			// bound, hence the +1: the default range 1 to 2 yields 1 or 2.
			if(subType == -1)
			{
				var randomCellType = gameGrid.cellManager.FindRandomType(cellType);
				if(randomCellType != null)
					subType = UnityEngine.Random.Range(randomCellType.minSubType, randomCellType.maxSubType + 1);
			}
		}
	}
}
