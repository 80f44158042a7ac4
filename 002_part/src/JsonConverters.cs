// The game's JSON converters: Obscured values (single, array or list) are written and read as plain JSON values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public abstract class PlainValueConverter<T> : JsonConverter
{
	protected abstract object ToPlain(T value);
	protected abstract T FromPlain(object value);

	public override bool CanConvert(Type objectType)
	{
		// One converter serves a single field, an array or a List of the same Obscured type.
		return objectType == typeof(T) || objectType == typeof(T[]) || objectType == typeof(List<T>);
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		if (value is IEnumerable<T> items)
		{
			writer.WriteStartArray();
			foreach (T item in items)
				writer.WriteValue(ToPlain(item));
			writer.WriteEndArray();
		}
		else
			writer.WriteValue(value == null ? null : ToPlain((T)value));
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		JToken token = JToken.Load(reader);
		// A single value goes straight to Read, so a JSON null gives default(T). For a collection,
		// JSON null gives null, and a lone value becomes one element: 5 read into a
		// List<ObscuredInt> gives [5].
		if (objectType == typeof(T))
			return Read(token, serializer);
		if (token.Type == JTokenType.Null)
			return null;
		List<T> items = token is JArray array ? array.Select(x => Read(x, serializer)).ToList() : new List<T> { Read(token, serializer) };
		return objectType.IsArray ? items.ToArray() : items;
	}

	T Read(JToken token, JsonSerializer serializer)
	{
		object value = token is JValue plain ? plain.Value : null;
		// The reader turns ISO date strings into dates; give back the text.
		if (token.Type == JTokenType.Date)
			value = ((IFormattable)value).ToString(serializer.DateFormatString, CultureInfo.InvariantCulture);
		// Blank text is a value for a string, and no value for a number or a bool.
		if (value == null || value is string text && string.IsNullOrWhiteSpace(text) && typeof(T) != typeof(ObscuredString))
			return default(T);
		return FromPlain(value);
	}
}

public class ToInt : PlainValueConverter<ObscuredInt>
{
	protected override object ToPlain(ObscuredInt value) { return (int)value; }

	protected override ObscuredInt FromPlain(object value)
	{
		// Text is parsed as a double first, so "3.0" reads as 3. Convert.ToInt32 rounds halves to
		// even: 2.5 gives 2 and 3.7 gives 4.
		return Convert.ToInt32(value is string text ? double.Parse(text, CultureInfo.InvariantCulture) : value, CultureInfo.InvariantCulture);
	}
}

public class ToFloat : PlainValueConverter<ObscuredFloat>
{
	protected override object ToPlain(ObscuredFloat value) { return (float)value; }
	protected override ObscuredFloat FromPlain(object value) { return Convert.ToSingle(value, CultureInfo.InvariantCulture); }
}

public class ToBool : PlainValueConverter<ObscuredBool>
{
	protected override object ToPlain(ObscuredBool value) { return (bool)value; }

	protected override ObscuredBool FromPlain(object value)
	{
		// "true" or "False" parse as words. Other text is read as a number where any non-zero
		// value means true: "0" is false, "2" is true, and "yes" throws.
		if (value is string text)
			return bool.TryParse(text, out bool parsed) ? parsed : double.Parse(text, CultureInfo.InvariantCulture) != 0;
		return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
	}
}

public class ToString : PlainValueConverter<ObscuredString>
{
	protected override object ToPlain(ObscuredString value) { return (string)value; }
	protected override ObscuredString FromPlain(object value) { return Convert.ToString(value, CultureInfo.InvariantCulture); }
}

/// <summary>
/// Same conversion as the base class, because CanConvert already accepts lists.
/// </summary>
public class ToListInt : ToInt { }

public class ToListString : ToString { }
