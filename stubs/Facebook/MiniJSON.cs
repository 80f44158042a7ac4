// Stand-in for the Facebook SDK's MiniJSON (Facebook.MiniJSON): JSON text to and from Dictionary<string,object>, List<object>, long, double, string, bool, through Newtonsoft.Json.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		// Bad JSON gives null, as MiniJSON does.
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
				{
					JToken token = JToken.ReadFrom(reader);
					while (reader.Read())
					{
						if (reader.TokenType != JsonToken.Comment) return null;
					}
					return ToPlain(token);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ToPlain(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					var dict = new Dictionary<string, object>();
					foreach (JProperty p in ((JObject)token).Properties()) dict[p.Name] = ToPlain(p.Value);
					return dict;
				case JTokenType.Array:
					return token.Select(ToPlain).ToList();
				case JTokenType.Integer:
					object v = ((JValue)token).Value;
					if (v is System.Numerics.BigInteger big) return (double)big;
					return System.Convert.ToInt64(v);
				case JTokenType.Float:
					return System.Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture);
				case JTokenType.Boolean:
					return (bool)token;
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return (string)token;
			}
		}

		public static string Serialize(object obj)
		{
			return ToToken(obj).ToString(Formatting.None);
		}

		// Dictionaries become objects, lists arrays, numbers and bools stay, anything else is written as its text.
		static JToken ToToken(object obj)
		{
			if (obj == null) return JValue.CreateNull();
			if (obj is string s) return new JValue(s);
			if (obj is bool b) return new JValue(b);
			if (obj is char c) return new JValue(c.ToString());
			if (obj is IDictionary dict)
			{
				var o = new JObject();
				foreach (DictionaryEntry e in dict) o[e.Key.ToString()] = ToToken(e.Value);
				return o;
			}
			if (obj is IEnumerable list)
			{
				var a = new JArray();
				foreach (object item in list) a.Add(ToToken(item));
				return a;
			}
			if (obj is float f) return new JValue(double.Parse(f.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
			if (obj is double || obj is decimal) return new JValue(System.Convert.ToDouble(obj, CultureInfo.InvariantCulture));
			if (obj is sbyte || obj is byte || obj is short || obj is ushort || obj is int || obj is uint || obj is long) return new JValue(System.Convert.ToInt64(obj));
			if (obj is ulong ul) return new JValue(ul);
			return new JValue(obj.ToString());
		}
	}
}
