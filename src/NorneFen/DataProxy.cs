/*
 * Adds two empty virtual serialization hooks for subclasses to override.
 */
using UnityEngine;

namespace NorneFen
{
	public class DataProxy : DataContainer
	{
		#region Functions

		public virtual void SerializeFromProxy()
		{
		}

		public virtual void SerializeToProxy()
		{
		}
		#endregion
	}
}
