/*
 * An item template that spawns scene instances from its itemPrefab through the ObjectCacheManager;
 * subclasses supply the value range.
 */
using System;

namespace NorneFen.GDK
{
	public abstract class ItemTemplate : NorneFen.ItemTemplate
	{
		public ItemInstance itemPrefab = null;

		public abstract ValueRangeBase valueRange { get; }

		public ItemInstance CreateInstance()
		{
			if(!itemPrefab)
			{
				Logger.LogException(new Exception("ItemTemplate.CreateInstance() exception : no Item Prefab '" + itemName + "' !!!"));
				return null;
			}

			var go = ManagerBase<ObjectCacheManager>.instance.Instantiate<ItemInstance>(itemPrefab);
			return go;
		}
	}
}
