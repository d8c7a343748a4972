// Stand-in for fastJSON's JSON: JSON.Instance.ToObject<T> and ToJSON, handing on to Newtonsoft.Json
// (public fields and properties, by name).
using Newtonsoft.Json;

namespace fastJSON
{
	public sealed class JSON
	{
		public static readonly JSON Instance = new JSON();

		public T ToObject<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json);
		}

		public string ToJSON(object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}
	}
}
