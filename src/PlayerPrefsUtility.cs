using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Lists and dictionaries kept in PlayerPrefs under the key itself, as JSON. Each element is kept
/// as "TypeName:text", so a boxed int, float or string comes back as the same type.
/// </summary>
public static class PlayerPrefsUtility
{
    /// <summary>
    /// A missing key gives an empty list.
    /// </summary>
    public static List<T> LoadList<T>(string key)
    {
        string json = PlayerPrefs.GetString(key, string.Empty);
        if (string.IsNullOrEmpty(json)) return new List<T>();
        return JsonSerializer.Deserialize<string[]>(json).Select(s => (T)Decode(s)).ToList();
    }

    public static void SaveList<T>(string key, List<T> value)
    {
        PlayerPrefs.SetString(key, JsonSerializer.Serialize(value.Select(v => Encode(v)).ToArray()));
    }

    /// <summary>
    /// A missing key gives an empty dictionary.
    /// </summary>
    public static Dictionary<K, V> LoadDict<K, V>(string key)
    {
        Dictionary<K, V> dict = new Dictionary<K, V>();
        string json = PlayerPrefs.GetString(key, string.Empty);
        if (string.IsNullOrEmpty(json)) return dict;
        foreach (string[] pair in JsonSerializer.Deserialize<string[][]>(json))
        {
            dict[(K)Decode(pair[0])] = (V)Decode(pair[1]);
        }
        return dict;
    }

    public static void SaveDict<K, V>(string key, Dictionary<K, V> value)
    {
        PlayerPrefs.SetString(key, JsonSerializer.Serialize(value.Select(p => new[] { Encode(p.Key), Encode(p.Value) }).ToArray()));
    }

    static string Encode(object value)
    {
        if (value == null) return null;
        return value.GetType().FullName + ":" + Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    static object Decode(string text)
    {
        if (text == null) return null;
        int colon = text.IndexOf(':');
        return Convert.ChangeType(text.Substring(colon + 1), Type.GetType(text.Substring(0, colon)), CultureInfo.InvariantCulture);
    }
}
