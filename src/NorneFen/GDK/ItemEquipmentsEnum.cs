/*
 * Keeps equipment slots keyed by the members of enum T, and maps each member to an index into the
 * inherited itemInstances array. InitType builds static lookup tables that every container of the
 * same closed T shares. EquipItem and UnequipItem turn a slot value into an index through those
 * tables, so InitType must run before either of them. Equipping swaps out any current occupant,
 * calls OnUnequipped and then OnEquipped, and moves item objects out of or under this component's
 * transform. Subclasses decide which templates fit which slot through IsEquippable.
 */
using System;
using System.Collections.Generic;

namespace NorneFen.GDK
{
	public abstract class ItemEquipmentsEnum<T> : ItemEquipmentsBase
		where T : struct, IComparable, IConvertible, IFormattable
	{
		/// <summary>
		/// These fields are static, so there is one copy per closed T, and every container for the
		/// same enum reads the tables the last InitType filled.
		/// </summary>
		private static Array mEnumValues = null;
		private static string[] mEnumNames = null;

		private static Dictionary<T, int> mEnumValueIndexes = new Dictionary<T, int>();
		private static Dictionary<string, int> mEnumNameIndexes = new Dictionary<string, int>();

		protected static HashSet<Type> mAffectorTypes = new HashSet<Type>();

		public override bool typeIntialized { get { return mEnumValues != null && mEnumNames != null; } }

		public override Array enumValues { get { return mEnumValues; } }
		public override string[] enumNames { get { return mEnumNames; } }

		public override Dictionary<string, int> enumNameIndexes { get { return mEnumNameIndexes; } }

		public Dictionary<T, int> enumValueIndexes { get { return mEnumValueIndexes; } }

		public override void InitType()
		{
			if(!typeof(T).IsEnum)
				Logger.LogException(new Exception("ItemEquipmentsEnum.Init() exception : '" + typeof(T).ToString() + "' is not Enum !!!"));

			mEnumValues = Enum.GetValues(typeof(T));
			mEnumNames = Enum.GetNames(typeof(T));
			// The tables are cleared before refilling because they are shared and InitType may run
			// again; Add would throw ArgumentException on a key left over from an earlier run.
			mEnumValueIndexes.Clear();
			mEnumNameIndexes.Clear();

			// Enum.GetValues and Enum.GetNames list members in the same order, so index i pairs a
			// value with its name; two names that share one value would make Add throw.
			for(int i = 0; i < mEnumValues.Length; ++i)
			{
				mEnumValueIndexes.Add((T)mEnumValues.GetValue(i), i);
				mEnumNameIndexes.Add(mEnumNames[i], i);
			}
		}

		public bool EquipItem(T equipSlot, ItemInstance itemInstance, out ItemInstance unequippedItem)
		{
			unequippedItem = null;

			// itemInstance must be non-null because its template is read here; on refusal the
			// method returns false, leaves unequippedItem null and does not change the slot.
			if(!IsEquippable(equipSlot, itemInstance.template))
				return false;

			var index = enumValueIndexes[equipSlot];

			// Whatever occupied the slot is handed back through the out parameter, and Unity's
			// bool test treats a destroyed object like null. Example: equipping a helmet where
			// another one sits returns true with the old helmet in unequippedItem, now unparented.
			unequippedItem = itemInstances[index];
			if(unequippedItem)
			{
				// The slot is emptied before OnUnequipped runs, so the callback sees the item
				// already removed.
				itemInstances[index] = null;
				OnUnequipped(unequippedItem);
				unequippedItem.transform.parent = null;
			}

			// The slot is assigned before OnEquipped runs, so the hook sees the new item in place.
			itemInstances[index] = itemInstance;
			OnEquipped(itemInstance);
			itemInstance.transform.parent = transform;

			return true;
		}

		/// <summary>
		/// Returns the slot's occupant, or null when the slot is empty; an occupant is cleared from
		/// the slot and detached from this transform before it is returned.
		/// </summary>
		public ItemInstance UnequipItem(T equipSlot)
		{
			var index = enumValueIndexes[equipSlot];
			var itemInstance = itemInstances[index];
			if(itemInstance)
			{
				itemInstances[index] = null;
				OnUnequipped(itemInstance);
				itemInstance.transform.parent = null;
			}

			return itemInstance;
		}

		public abstract bool IsEquippable(T equipSlot, ItemTemplate itemTemplate);
	}
}
