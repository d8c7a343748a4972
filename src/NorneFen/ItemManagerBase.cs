using System;
using System.Collections.Generic;

namespace NorneFen
{
	/// <summary>
	/// An item manager whose templates are sorted into kinds T by their class (SetTemplateList).
	/// </summary>
	public abstract class ItemManagerBase<T> : ItemManager where T : struct
	{
		private Dictionary<T, Type>	mTemplateTypes = new Dictionary<T, Type>();

		protected void SetTemplateList(T itemType, Type templateType)
		{
			mTemplateTypes[itemType] = templateType;
		}

		/// <summary>
		/// The templates of the class set for itemType; none for a kind with no class.
		/// </summary>
		public ItemTemplate[] GetItemTemplates(T itemType)
		{
			Type templateType;
			if(!mTemplateTypes.TryGetValue(itemType, out templateType)) return new ItemTemplate[0];
			return Array.FindAll(GetAllItemTemplates(), template => templateType.IsInstanceOfType(template));
		}

		/// <summary>
		/// A random one of the kind's templates; null when the kind has none.
		/// </summary>
		public ItemTemplate GetRandomItemTemplate(T itemType)
		{
			ItemTemplate[] templates = GetItemTemplates(itemType);
			return templates.Length > 0 ? templates[UnityEngine.Random.Range(0, templates.Length)] : null;
		}
	}
}
