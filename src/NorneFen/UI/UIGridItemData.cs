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

		public int	row;
		public int	column;

		/// <summary>
		/// A mover is a free item on top of the grid, not kept in the grid's data array.
		/// </summary>
		public bool	mover;

		[NonSerialized]
		public UIGridItem	gridItem;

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
