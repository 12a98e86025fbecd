using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The game's helpers on LitJson data: parsing, keyed look-ups that give null or a default for an
/// absent key, and typed reads of a value.
/// </summary>
public static class JsonExtention
{
	public static JsonData getJsonData(this string json)
	{
		if (string.IsNullOrEmpty(json)) {
			return null;
		}
		return JsonMapper.ToObject(json);
	}

	public static JsonData TryGetValue(JsonData data, string key)
	{
		return Contains(data, key) ? data[key] : null;
	}

	public static JsonData getObject(JsonData data, string key)
	{
		return TryGetValue(data, key);
	}

	public static T getObject<T>(this JsonData data, string key)
	{
		return getObject<T>(data, key, default(T));
	}

	public static T getObject<T>(this JsonData data, string key, T defaultValue)
	{
		JsonData value = TryGetValue(data, key);
		if (value == null) {
			return defaultValue;
		}
		if (value is T) {
			return (T)(object)value;
		}
		return (T)System.Convert.ChangeType(GetValue(value), typeof(T));
	}

	public static bool Contains(this JsonData data, string key)
	{
		return data != null && data.IsObject && data.ContainsKey(key);
	}

	public static void Add(this JsonData data, string key, object value)
	{
		data[key] = Wrap(value);
	}

	public static int GetInt(this JsonData data)
	{
		return System.Convert.ToInt32(GetValue(data));
	}

	public static long GetLong(this JsonData data)
	{
		return System.Convert.ToInt64(GetValue(data));
	}

	public static double GetDouble(this JsonData data)
	{
		return System.Convert.ToDouble(GetValue(data));
	}

	public static string GetString(this JsonData data)
	{
		return System.Convert.ToString(GetValue(data));
	}

	/// <summary>
	/// The members of an object in their order, or null when the data is no object.
	/// </summary>
	public static IDictionary<string, JsonData> GetObject(this JsonData data)
	{
		if (data == null || !data.IsObject) {
			return null;
		}
		var result = new Dictionary<string, JsonData>(data.Count);
		foreach (string key in data.Keys) {
			result.Add(key, data[key]);
		}
		return result;
	}

	/// <summary>
	/// The items of an array, or null when the data is no array.
	/// </summary>
	public static List<JsonData> GetArray(this JsonData data)
	{
		if (data == null || !data.IsArray) {
			return null;
		}
		var result = new List<JsonData>(data.Count);
		for (int i = 0; i < data.Count; i++) {
			result.Add(data[i]);
		}
		return result;
	}

	/// <summary>
	/// The plain value of a scalar: bool, int, long, double or string.
	/// </summary>
	private static object GetValue(JsonData data)
	{
		switch (data.GetJsonType()) {
		case JsonType.Boolean: return (bool)data;
		case JsonType.Int: return (int)data;
		case JsonType.Long: return (long)data;
		case JsonType.Double: return (double)data;
		case JsonType.String: return (string)data;
		default: return data;
		}
	}

	private static JsonData Wrap(object value)
	{
		if (value == null || value is JsonData) {
			return (JsonData)value;
		}
		if (value is float) {
			return new JsonData((double)(float)value);
		}
		if (value is byte || value is sbyte || value is short || value is ushort) {
			return new JsonData(System.Convert.ToInt32(value));
		}
		return new JsonData(value);
	}
}
