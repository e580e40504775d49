// Stands in for the MiniJSON reader/writer (MiniJSON.Json), handing the parsing and writing on to Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>
		/// Parses JSON text into Dictionary&lt;string, object&gt; (objects), List&lt;object&gt; (arrays), string,
		/// long (whole numbers), double (other numbers), bool or null. Returns null for null or malformed text.
		/// </summary>
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
				{
					reader.DateParseHandling = DateParseHandling.None;
					reader.FloatParseHandling = FloatParseHandling.Double;
					JToken token = JToken.ReadFrom(reader);
					while (reader.Read())
						if (reader.TokenType != JsonToken.Comment) return null;
					return ToObject(token);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ToObject(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JProperty p in ((JObject)token).Properties()) dict[p.Name] = ToObject(p.Value);
					return dict;
				case JTokenType.Array:
					List<object> list = new List<object>();
					foreach (JToken t in (JArray)token) list.Add(ToObject(t));
					return list;
				case JTokenType.Integer:
					object v = ((JValue)token).Value;
					return v is long ? v : (object)(double)(System.Numerics.BigInteger)v;
				case JTokenType.Float: return System.Convert.ToDouble(((JValue)token).Value, System.Globalization.CultureInfo.InvariantCulture);
				case JTokenType.Boolean: return (bool)token;
				case JTokenType.Null:
				case JTokenType.Undefined: return null;
				default: return (string)token;
			}
		}

		/// <summary>Writes obj (dictionaries, lists, strings, numbers, bools, null) as compact JSON text.</summary>
		public static string Serialize(object obj)
		{
			return JsonConvert.SerializeObject(obj, Formatting.None);
		}
	}
}
