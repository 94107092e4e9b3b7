// Stand-in for Easy Save 2: a key is a file in the data folder; "?savelocation=resources" reads
// it from the game's Resources folder instead. LitJson does the serialising.
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

public static class ES2
{
    static string FilePath(string key)
    {
        string path = key;
        string folder = Application.persistentDataPath;
        int query = key.IndexOf('?');
        if (query >= 0)
        {
            path = key.Substring(0, query);
            if (key.Substring(query + 1).Contains("savelocation=resources"))
                folder = Path.Combine(System.AppContext.BaseDirectory, "Resources");
        }
        return Path.Combine(folder, path);
    }

    public static void Save<T>(T data, string key)
    {
        string file = FilePath(key);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, JsonMapper.ToJson(data));
    }

    public static T Load<T>(string key)
    {
        return JsonMapper.ToObject<T>(File.ReadAllText(FilePath(key)));
    }

    public static bool Exists(string key)
    {
        return File.Exists(FilePath(key));
    }

    public static void Delete(string key)
    {
        File.Delete(FilePath(key));
    }

    public static List<T> LoadList<T>(string key)
    {
        return Load<List<T>>(key);
    }

    public static T[] LoadArray<T>(string key)
    {
        return Load<T[]>(key);
    }

    public static Dictionary<TKey, TValue> LoadDictionary<TKey, TValue>(string key)
    {
        return Load<Dictionary<TKey, TValue>>(key);
    }
}
