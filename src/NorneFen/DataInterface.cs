/*
 * Declares a tag attribute for fields and properties, matched case-insensitively by HasTag, and a
 * serializable name/value config whose tag list is split from comma-separated text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NorneFen
{
	#region Tags

	[AttributeUsage( AttributeTargets.Field | AttributeTargets.Property )]
	public class DataSerializable : Attribute
	{
		public readonly	string[]	tags		;
		
		public DataSerializable( params string[] tags )
		{
			this.tags			=	tags		;
		}
		
		/// <summary>
		/// An empty tag matches everything, while an attribute with no tags matches only when
		/// includeUntagged is set.
		/// </summary>
		public bool HasTag( string tag, bool includeUntagged )
		{
			if( tag == string.Empty )
				return true;
			if( tags == null || tags.Length == 0 )
				return includeUntagged;

			foreach( string tagged in tags )
			{
				if( string.Compare( tag, tagged, true ) == 0 )
					return true;
			}
			
			return false;
		}
	}

	[Serializable]
	public class DataSerializerConfig
	{
		public string name;
		public string value;
		public List<string> tags = new List<string>();

		public DataSerializerConfig()
		{
		}

		public static DataSerializerConfig New( string name, string value, string tags )
		{
			DataSerializerConfig config = new DataSerializerConfig();
			
			config.name = name;
			config.value = value;

			if ( !string.IsNullOrEmpty( tags ) )
			{
				// Parts are kept as written, so "a, b" yields "a" and " b" with its leading space.
				String[] splitTags = tags.Split(',');
				foreach ( string splitTag in splitTags )
				{
					config.tags.Add( splitTag );
				}
			}

			return config;
		}
	}
	#endregion
}
