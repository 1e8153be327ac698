/*
 * Keeps every saved value in one static dictionary that is filled from the JSON file on first use.
 * GetInt and GetString read from that dictionary and turn the stored value into the requested
 * type. SetInt and SetString change only the dictionary, so nothing reaches disk until Save
 * rewrites the whole file from it. Clear empties the dictionary and saves. SetNullSavedatabase
 * forces the next access to read the file again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Game save: a flat JSON object of string and int values in
/// {persistentDataPath}/{companyName}.{productName}.savedata.json (the inheritance code uploads
/// and replaces that file). Loaded on first access and cached; Set* change the cache, Save writes.
/// </summary>
public static class SaveData
{
    /// <summary>
    /// Null means the file has not been read yet; the Data getter fills this field lazily.
    /// </summary>
    static Dictionary<string, object> savedatabase = null;

    static string FilePath
    {
        get { return Application.persistentDataPath + "/" + Application.companyName + "." + Application.productName + ".savedata.json"; }
    }

    static Dictionary<string, object> Data
    {
        get
        {
            if (savedatabase == null)
            {
                savedatabase = Load();
            }
            return savedatabase;
        }
    }

    public static int GetInt(string key, int defaultValue)
    {
        object value;
        int result;
        if (!Data.TryGetValue(key, out value)) return defaultValue;
        // Values read as JSON integers, or stored by SetInt, come back directly.
        if (value is int) return (int)value;
        // Strings are parsed: "42" gives 42, while "abc", "1.5" or a stored null give
        // defaultValue.
        return int.TryParse(value as string, out result) ? result : defaultValue;
    }

    public static void SetInt(string key, int value)
    {
        Data[key] = value;
    }

    public static string GetString(string key, string defaultValue)
    {
        object value;
        if (!Data.TryGetValue(key, out value)) return defaultValue;
        // A key that exists with a null value returns null, not defaultValue.
        if (value == null) return null;
        // Ints are turned into text with the invariant culture, so 7 gives "7".
        return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public static void SetString(string key, string value)
    {
        Data[key] = value;
    }

    public static void Save()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        // Overwrites the file with the whole dictionary, writing ints as JSON numbers and strings
        // as JSON strings.
        File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
    }

    /// <summary>
    /// 全削除して保存
    /// </summary>
    public static void Clear()
    {
        Data.Clear();
        Save();
    }

    /// <summary>
    /// Drops the cache without writing, so the next access reads the file again.
    /// </summary>
    public static void SetNullSavedatabase()
    {
        savedatabase = null;
    }

    static Dictionary<string, object> Load()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        // A missing file gives an empty store. The file is written only by a later Save.
        if (!File.Exists(FilePath)) return data;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
            {
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    int number;
                    // Only numbers that fit in Int32 are kept as ints.
                    if (p.Value.ValueKind == JsonValueKind.Number && p.Value.TryGetInt32(out number))
                    {
                        data[p.Name] = number;
                    }
                    else if (p.Value.ValueKind == JsonValueKind.Null)
                    {
                        data[p.Name] = null;
                    }
                    else
                    {
                        // Anything else is kept as text. A number such as 1.5 or 3000000000
                        // becomes its raw JSON text, and true becomes "true".
                        data[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
                    }
                }
            }
        }
        catch (Exception e) when (e is JsonException || e is InvalidOperationException)
        {
            // Only parse errors are caught; I/O errors still throw. The bad file stays on disk
            // until the next Save overwrites it.
            Debug.LogWarning("SaveData: unreadable save file, starting empty: " + e.Message);
        }
        return data;
    }
}
