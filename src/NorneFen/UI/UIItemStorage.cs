using UnityEngine;

namespace NorneFen.UI
{
	/// <summary>
	/// A grid of item slots (UIStorageItem): the slot at (row, column) shows mItemInstances[row,
	/// column]. Clicks on slots come to OnClickItem.
	/// </summary>
	public class UIItemStorage : UIGrid
	{
		protected ItemInstance[,] mItemInstances = new ItemInstance[0, 0];

		public ItemInstance GetItemInstance(int row, int column)
		{
			return mItemInstances[row, column];
		}

		public virtual void OnClickItem(UIStorageItem item)
		{
		}
	}
}
