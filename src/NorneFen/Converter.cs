/*
 * Converts objects to and from the nested dictionaries, lists and plain values that MiniJSON reads
 * and writes, using reflection over public instance fields. SerializeClass and ToJSONValue recurse
 * down a value's fields, dictionaries and lists. DeserializeClass and FromJSONValue recurse down
 * the target field types, building arrays, generic lists, dictionaries and nested classes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace NorneFen
{
	/// <summary>
	/// Copies an object's public fields to and from a MiniJSON dictionary, field name for key:
	/// classes become dictionaries, lists lists, dates "yyyy-MM-dd HH:mm:ss" text, enums numbers.
	/// </summary>
	public static class Converter
	{
		const string dateFormat = "yyyy-MM-dd HH:mm:ss";

		//--------------------------------------
		#region To dictionary

		public static void SerializeClass(Dictionary<string, object> dict, object obj)
		{
			foreach(FieldInfo field in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				dict[field.Name] = ToJSONValue(field.GetValue(obj));
			}
		}

		static object ToJSONValue(object value)
		{
			// Order matters here: strings are caught before the IEnumerable check, which would
			// otherwise turn them into lists of chars, and enums before primitives, so an enum
			// whose value is 2 becomes the long 2.
			if(value == null || value is string || value is bool) return value;
			if(value is DateTime) return ((DateTime)value).ToString(dateFormat, CultureInfo.InvariantCulture);
			if(value is Enum) return Convert.ToInt64(value);
			if(value.GetType().IsPrimitive) return value;

			// Dictionaries are checked before IEnumerable because they are enumerable too; each
			// key becomes its ToString text, so a key 7 becomes "7".
			IDictionary dictionary = value as IDictionary;
			if(dictionary != null)
			{
				var result = new Dictionary<string, object>();
				foreach(DictionaryEntry entry in dictionary) result[entry.Key.ToString()] = ToJSONValue(entry.Value);
				return result;
			}

			IEnumerable list = value as IEnumerable;
			if(list != null)
			{
				var result = new List<object>();
				foreach(object item in list) result.Add(ToJSONValue(item));
				return result;
			}

			// Anything else is treated as a class and becomes a dictionary of its own fields.
			var fields = new Dictionary<string, object>();
			SerializeClass(fields, value);
			return fields;
		}

		#endregion

		//--------------------------------------
		#region From dictionary

		/// <summary>
		/// Fields with no key in the dictionary keep their values.
		/// </summary>
		public static void DeserializeClass(Dictionary<string, object> dict, object obj)
		{
			foreach(FieldInfo field in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				object value;
				if(dict.TryGetValue(field.Name, out value)) field.SetValue(obj, FromJSONValue(value, field.FieldType));
			}
		}

		static object FromJSONValue(object value, Type type)
		{
			// A null for a value type gives that type's default, such as 0 for an int field.
			if(value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if(type == typeof(object)) return value;
			// Dictionaries and lists are rebuilt even when they already fit the type, so that
			// their items are converted to the element type.
			if(type.IsInstanceOfType(value) && !(value is IDictionary) && !(value is IList)) return value;
			if(type == typeof(string)) return value.ToString();
			if(type == typeof(DateTime)) return DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture);
			if(type.IsEnum) return value is string ? Enum.Parse(type, (string)value) : Enum.ToObject(type, Convert.ToInt64(value));
			// A number parsed as long or double is converted to the field's type; for example, 5L
			// becomes the int 5.
			if(type.IsPrimitive) return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

			if(type.IsArray)
			{
				IList items = (IList)value;
				Array array = Array.CreateInstance(type.GetElementType(), items.Count);
				for(int i = 0; i < items.Count; i++) array.SetValue(FromJSONValue(items[i], type.GetElementType()), i);
				return array;
			}

			object result = Activator.CreateInstance(type);
			if(result is IDictionary)
			{
				// Generic dictionaries and lists take their value or item type from the type's
				// generic arguments.
				Type valueType = type.GetGenericArguments()[1];
				foreach(KeyValuePair<string, object> pair in (Dictionary<string, object>)value)
				{
					((IDictionary)result)[pair.Key] = FromJSONValue(pair.Value, valueType);
				}
			}
			else if(result is IList)
			{
				Type itemType = type.GetGenericArguments()[0];
				foreach(object item in (IList)value) ((IList)result).Add(FromJSONValue(item, itemType));
			}
			else
			{
				DeserializeClass((Dictionary<string, object>)value, result);
			}
			return result;
		}

		#endregion
	}
}
