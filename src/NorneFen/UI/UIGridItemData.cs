using System;

namespace NorneFen.UI
{
	/// <summary>
	/// The data of one grid cell. It stays while the cell's item object comes and goes with
	/// scrolling; gridItem is the object showing it, if any.
	/// </summary>
	[Serializable]
	public class UIGridItemData
	{
		[NonSerialized]
		protected UIGrid	mGrid;

		int	mRow;
		int	mColumn;
		[NonSerialized]
		UIGridItem	mGridItem;

		public int row { get { return mRow; } set { mRow = value; Rename(); } }
		public int column { get { return mColumn; } set { mColumn = value; Rename(); } }

		/// <summary>
		/// A mover is a free item on top of the grid, not kept in the grid's data array.
		/// </summary>
		public bool	mover;

		public UIGridItem gridItem { get { return mGridItem; } set { mGridItem = value; Rename(); } }

		/// <summary>
		/// Cells counted row by row: with 4 columns, row 2 column 1 is index 9.
		/// </summary>
		public int index { get { return GetIndex(); } }

		public int GetIndex()
		{
			return row * mGrid.columns + column;
		}

		public void _InitItem(UIGrid grid, int row, int column)
		{
			mGrid = grid;
			this.row = row;
			this.column = column;
			InitItem();
		}

		public void _ReleaseItem()
		{
			gridItem = null;
		}

		/// <summary>
		/// The item showing the cell takes its name, "Cell(2,5)" for row 2 and column 5 of a grid whose template is
		/// "Cell", as the game finds cells by such names.
		/// </summary>
		void Rename()
		{
			if(mGridItem && mGrid) mGridItem.name = mGrid.itemTemplate.name + "(" + mRow + "," + mColumn + ")";
		}

		protected virtual void InitItem()
		{
		}

		/// <summary>
		/// Called after the data was swapped with the data at (row, column), its old place.
		/// </summary>
		public virtual void OnReplaced(int row, int column)
		{
		}
	}
}
