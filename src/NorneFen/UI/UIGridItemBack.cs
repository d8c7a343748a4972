using UnityEngine;

namespace NorneFen.UI
{
	/// <summary>
	/// The background object of one grid cell (grid lines, frames).
	/// </summary>
	public class UIGridItemBack : MonoBehaviour
	{
		protected UIGrid	mGrid;

		[System.NonSerialized]
		public UIGridItemData	itemData;

		public int row { get { return mRow; } }
		public int column { get { return mColumn; } }

		private int	mRow;
		private int	mColumn;

		public void _InitBack(UIGrid grid, int row, int column)
		{
			mGrid = grid;
			mRow = row;
			mColumn = column;
			itemData = grid.GetItemData(row, column);
			InitBack();
		}

		protected virtual void InitBack()
		{
		}
	}
}
