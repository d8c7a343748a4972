/*
 * Keeps one equipment slot per value of a subclass-supplied enum, in an ItemInstance array indexed
 * by enum position. CheckInit runs in Awake and on every edit-mode Update to set up the type data
 * and size the array. Slots serialize as enum name to itemGuid and are restored through the
 * ItemManager. The equip hooks apply an item's options to optionContainer and undo them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NorneFen.GDK
{
	public abstract class ItemEquipmentsBase : DataContainer
	{
		#region from class ItemType<T>
		public abstract bool typeIntialized { get; }
		public abstract Array enumValues { get; }
		public abstract string[] enumNames { get; }
		public abstract Dictionary<string, int> enumNameIndexes { get; }
		public abstract void InitType();
		#endregion

		#region from class ItemContainer<Item>
		[HideInInspector]
		public ItemInstance[] itemInstances = new ItemInstance[]{};
		#endregion

		public ValueContainerBase optionContainer;
		
		protected virtual void _Init()
		{
		}

		protected virtual void OnEquipped(ItemInstance itemInstance)
		{
			if (itemInstance.optionContainer != null && optionContainer != null)
				itemInstance.optionContainer.AffectsTo(optionContainer);
		}

		protected virtual void OnUnequipped(ItemInstance itemInstance)
		{
			if (itemInstance.optionContainer != null && optionContainer != null)
				itemInstance.optionContainer.UnAffectsTo(optionContainer);
		}

		protected virtual void Awake()
		{
			CheckInit();
		}
		
		protected virtual void Update()
		{
			if (Application.isPlaying == false)
				CheckInit();
		}
		
		public void Init()
		{
			// Replaces the array with all-null slots, one per enum value, then runs the subclass
			// hook.
			itemInstances = new ItemInstance[enumValues.Length];
			_Init();
		}
		
		public void CheckInit()
		{
			if (typeIntialized == false)
				InitType();
			// Only an empty array triggers Init; an array whose size no longer matches the enum is
			// resized.
			if (itemInstances.Length == 0)
				Init();
			else if (itemInstances.Length != enumValues.Length)
				Array.Resize(ref itemInstances, enumValues.Length);
		}

		public Dictionary<string, object> ToJSON()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			for(int i = 0; i < itemInstances.Length; ++i)
			{
				if(itemInstances[i] == null)
					continue;
				// Null slots are left out, so an empty set serializes to an empty dictionary;
				// enumNames must line up with the array index.
				dict.Add(enumNames[i], itemInstances[i].itemGuid);
			}
			return dict;
		}
		
		public bool FromJSON(Dictionary<string, object> dict)
		{
			IItemManager itemManager = ManagerBase<ItemManager>.instance as IItemManager;
			bool retVal = true;
			Init();
			// An unknown slot name makes the result false but the remaining entries still load; a
			// missing ItemManager leaves every slot null yet still returns true if all names
			// matched.
			foreach(var pair in dict)
			{
				int index;
				if(enumNameIndexes.TryGetValue(pair.Key, out index) == false)
					retVal = false;
				else if (itemManager != null)
					itemInstances[index] = itemManager.FindItemInstance(pair.Value.ToString());
			}
			return retVal;
		}
	}
}
