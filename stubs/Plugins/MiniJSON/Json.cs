// Stand-in for MiniJSON's Json: Serialize/Deserialize handing on to Newtonsoft.Json, keeping MiniJSON's
// contract: objects become Dictionary<string, object>, arrays List<object>, integers long, reals double,
// strings, bools and null as they are; text that is not JSON deserializes to null. Serialize writes
// dictionaries, lists, strings, bools and numbers, and any other value (an enum too) as its ToString().
// src/MiniJSON/Util.cs, the project's own helper, shares the namespace.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			try
			{
				using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
				{
					reader.DateParseHandling = DateParseHandling.None;
					reader.FloatParseHandling = FloatParseHandling.Double;
					return reader.Read() ? ReadValue(reader) : null;
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
			using (JsonTextWriter writer = new JsonTextWriter(text))
				WriteValue(writer, obj);
			return text.ToString();
		}

		private static object ReadValue(JsonTextReader reader)
		{
			switch (reader.TokenType)
			{
				case JsonToken.StartObject:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
					{
						string key = (string)reader.Value;
						reader.Read();
						dict[key] = ReadValue(reader);
					}
					return dict;
				case JsonToken.StartArray:
					List<object> list = new List<object>();
					while (reader.Read() && reader.TokenType != JsonToken.EndArray)
						list.Add(ReadValue(reader));
					return list;
				case JsonToken.Integer:
					// Integers too large for a long come back as reals.
					return reader.Value is long ? reader.Value : double.Parse(reader.Value.ToString(), CultureInfo.InvariantCulture);
				default:
					return reader.Value;
			}
		}

		private static void WriteValue(JsonTextWriter writer, object value)
		{
			if (value == null)
				writer.WriteNull();
			else if (value is Enum || value is DateTime)
				writer.WriteValue(value.ToString());
			else if (value is IConvertible)
				writer.WriteValue(value);
			else if (value is IDictionary)
			{
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					writer.WritePropertyName(entry.Key.ToString());
					WriteValue(writer, entry.Value);
				}
				writer.WriteEndObject();
			}
			else if (value is IEnumerable)
			{
				writer.WriteStartArray();
				foreach (object item in (IEnumerable)value)
					WriteValue(writer, item);
				writer.WriteEndArray();
			}
			else
				writer.WriteValue(value.ToString());
		}
	}
}
