using System;

namespace NorneFen
{
	/// <summary>
	/// Marks a member written to JSON, with the text of its default value.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class JSONField : Attribute
	{
		public readonly string defaultValue;

		public JSONField(string defaultValue)
		{
			this.defaultValue = defaultValue;
		}
	}
}
