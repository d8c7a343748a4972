using UnityEngine;

namespace NorneFen
{
	/// <summary>
	/// Marks a string field that holds an item template's guid.
	/// </summary>
	public class ItemAttribute : PropertyAttribute
	{
	}
}
