using UnityEngine;

namespace NorneFen.UI
{
	/// <summary>
	/// One slot of a UIItemStorage, showing the item kept at its cell.
	/// </summary>
	public class UIStorageItem : UIGridItem
	{
		[DataObservable]
		public ItemInstance itemInstance { get { return (mGrid as UIItemStorage).GetItemInstance(row, column); } }

		protected override void OnClickItem()
		{
			(mGrid as UIItemStorage).OnClickItem(this);
		}
	}
}
