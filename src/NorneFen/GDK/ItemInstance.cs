/*
 * A scene object for one item that keeps an entry in the ItemManager's registry under its own
 * guid, registering on Awake and leaving on OnDestroy during play. It holds a count that never
 * reads below zero. Its template is saved as a guid and resolved through the manager on first
 * read. Count changes go to observers through UpdateData and then to the OnChangeItemCount hook
 * for subclasses.
 */
using System;
using UnityEngine;

namespace NorneFen.GDK
{
	public class ItemInstance : DataContainer
	{
		/// <summary>
		/// Each new object gets a fresh random guid; this field carries no DataSerializable
		/// attribute.
		/// </summary>
		private string mItemGuid = Guid.NewGuid().ToString();

		private int mItemCount = 0;

		[DataSerializable]
		private string mTemplateGuid = string.Empty;
		private ItemTemplate mTemplate = null;

		public string itemGuid
		{
			get
			{
				return mItemGuid;
			}
			set
			{
				// The manager's table is keyed by guid, so the entry is removed under the old guid
				// and re-added under the new one; if no manager implementing IItemManager exists,
				// only the field changes.
				var itemManager = ManagerBase<ItemManager>.instance as IItemManager;
				if(itemManager != null) itemManager.RemoveItemInstance(this);

				mItemGuid = value;

				if(itemManager != null) itemManager.AddItemInstance(this);
			}
		}

		[DataObservable]
		[DataSerializable]
		public virtual int itemCount
		{
			get { return Mathf.Max(0, mItemCount); }
			set
			{
				// The check compares against the clamped value, so setting -5 when the count is
				// already 0 returns without notifying.
				if(mItemCount == Mathf.Max(0, value)) return;
				mItemCount = Mathf.Max(0, value);

				// Observers get the clamped value: setting -3 stores 0 and reports 0.
				UpdateData("itemCount", mItemCount);
				OnChangeItemCount();
			}
		}

		[DataObservable]
		public ItemTemplate template
		{
			get
			{
				// The template is resolved lazily and cached; while the manager's lookup yields
				// null, each read retries it.
				if(mTemplate == null && mTemplateGuid != string.Empty) 
				{
					mTemplate = ManagerBase<ItemManager>.instance.GetTemplateByGuid(mTemplateGuid) as ItemTemplate;
				}

				return mTemplate;
			}
			set
			{
				mTemplate = value;
				// The saved guid is kept in step with the template, so the template can be
				// resolved again after loading.
				mTemplateGuid = mTemplate == null ? string.Empty : mTemplate.guid;
			}
		}

		[DataObservable]
		public virtual string itemName 
		{
			get { return template == null ? null : template.name; }
		}

		[DataObservable]
		public virtual bool isUsable { get { return true; } }

		public ValueContainerBase optionContainer = null;

		protected virtual void Awake()
		{
			var itemManager = ManagerBase<ItemManager>.instance as IItemManager;
			if(itemManager != null) itemManager.AddItemInstance(this);
		}

		protected virtual void OnDestroy()
		{
			var itemManager = ManagerBase<ItemManager>.instance as IItemManager;
			// Outside play mode the instance is not removed from the registry.
			if(Application.isPlaying && itemManager != null) itemManager.RemoveItemInstance(this);
		}

		protected virtual void OnChangeItemCount()
		{
		}

		public virtual void OnUseItem()
		{
		}
	}
}
