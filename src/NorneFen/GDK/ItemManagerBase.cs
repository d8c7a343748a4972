/*
 * A guid-keyed table of live ItemInstance objects, which the instances fill and empty themselves
 * through IItemManager.
 */
using System;
using System.Collections.Generic;

namespace NorneFen.GDK
{
	public abstract class ItemManagerBase<T> : NorneFen.ItemManagerBase<T>, IItemManager
		where T : struct, IComparable, IConvertible, IFormattable
	{
		private Dictionary<string, ItemInstance> mItemInstances = new Dictionary<string, ItemInstance>();

		/// <summary>
		/// Casts the shared ItemManager singleton; the result is null when that singleton is not
		/// this closed ItemManagerBase&lt;T&gt;.
		/// </summary>
		public static new ItemManagerBase<T> instance { get { return ManagerBase<ItemManager>.instance as ItemManagerBase<T>; } }

		public void AddItemInstance(ItemInstance itemInstance)
		{
			// Dictionary.Add throws ArgumentException if another instance already holds the same
			// guid.
			mItemInstances.Add(itemInstance.itemGuid, itemInstance);
		}

		public void RemoveItemInstance(ItemInstance itemInstance)
		{
			mItemInstances.Remove(itemInstance.itemGuid);
		}

		public ItemInstance FindItemInstance(string guid)
		{
			ItemInstance itemInstance = null;
			// An unknown guid returns null.
			if(mItemInstances.TryGetValue(guid, out itemInstance)) return itemInstance;

			return null;
		}
	}
}
