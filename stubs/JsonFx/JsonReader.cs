// Stand-in for JsonFx: JsonReader.Deserialize on System.Text.Json, giving objects as Dictionary<string, object>, arrays as object[], numbers as int, long or double.
using System.Collections.Generic;
using System.Text.Json;

namespace JsonFx.Json
{
	public class JsonReader
	{
		private static readonly JsonDocumentOptions options = new JsonDocumentOptions
		{
			AllowTrailingCommas = true,
			CommentHandling = JsonCommentHandling.Skip
		};

		public static T Deserialize<T>(string value)
		{
			object result;
			using (JsonDocument document = JsonDocument.Parse(value, options))
			{
				result = ToObject(document.RootElement);
			}
			if (result == null)
			{
				return default(T);
			}
			if (result is T)
			{
				return (T)result;
			}
			// Any other target type goes to System.Text.Json with default options, which fills
			// public properties but leaves public fields unset, unlike JsonFx, which fills both.
			return JsonSerializer.Deserialize<T>(value);
		}

		private static object ToObject(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						dictionary[property.Name] = ToObject(property.Value);
					}
					return dictionary;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in element.EnumerateArray())
					{
						list.Add(ToObject(item));
					}
					return list.ToArray();
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					int i;
					if (element.TryGetInt32(out i))
					{
						return i;
					}
					long l;
					if (element.TryGetInt64(out l))
					{
						return l;
					}
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}
}
