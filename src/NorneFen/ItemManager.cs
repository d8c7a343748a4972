using System;

namespace NorneFen
{
	/// <summary>
	/// The item manager singleton. Item templates are the ItemTemplate components under it.
	/// </summary>
	public abstract class ItemManager : ManagerBase<ItemManager>
	{
		private ItemTemplate[]	mTemplates;

		public ItemTemplate[] GetAllItemTemplates()
		{
			if(mTemplates == null) mTemplates = GetComponentsInChildren<ItemTemplate>(true);
			return mTemplates;
		}

		/// <summary>
		/// Null for an unknown guid.
		/// </summary>
		public ItemTemplate GetTemplateByGuid(string guid)
		{
			foreach(ItemTemplate template in GetAllItemTemplates())
			{
				if(template.guid == guid) return template;
			}
			return null;
		}

		/// <summary>
		/// Gives count pieces of the item (takes them for a negative count); false when it could not.
		/// </summary>
		public abstract bool AddItem(ItemTemplate template, int count);

		/// <summary>
		/// Called when the login is cleared, to drop what belonged to that login.
		/// </summary>
		public virtual void ClearLogin()
		{
		}
	}
}
