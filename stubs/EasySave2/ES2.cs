// Stand-in for Easy Save 2: a key is a file in the data folder; "?savelocation=resources" reads
// it from the game's Resources folder instead. LitJson does the serialising.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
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
            // Everything after '?' other than savelocation=resources, such as a tag, is dropped,
            // so two tagged keys of one file overwrite the same file, whereas Easy Save 2 keeps
            // each tag as a separate entry within the file.
            path = key.Substring(0, query);
            if (key.Substring(query + 1).Contains("savelocation=resources"))
                folder = Prefabs.ResourcesFolder;
        }
        return Path.Combine(folder, path);
    }

    public static void Save<T>(T data, string key)
    {
        // The value is written as JSON text, while Easy Save 2 writes its own binary format, so
        // files that the real library made cannot be read here.
        string file = FilePath(key);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        // Wrapped in an array: LitJson reads only an object or an array at the top.
        File.WriteAllText(file, "[" + ToJsonData(data).ToJson() + "]");
    }

    /// <summary>
    /// What Easy Save keeps of a value: of an object, its public fields and its properties with a
    /// public getter and setter.
    /// </summary>
    static JsonData ToJsonData(object value)
    {
        switch (value)
        {
            case null: return null;
            case string s: return new JsonData(s);
            case bool b: return new JsonData(b);
            case int i: return new JsonData(i);
            case long l: return new JsonData(l);
            case float f: return new JsonData((double)f);
            case double d: return new JsonData(d);
            case Enum e: return new JsonData(Convert.ToInt32(e));
            case IDictionary dict:
                var o = new JsonData();
                o.SetJsonType(JsonType.Object);
                foreach (DictionaryEntry entry in dict) o[Convert.ToString(entry.Key, System.Globalization.CultureInfo.InvariantCulture)] = ToJsonData(entry.Value);
                return o;
            case IEnumerable list:
                var a = new JsonData();
                a.SetJsonType(JsonType.Array);
                foreach (var item in list) a.Add(ToJsonData(item));
                return a;
        }
        var obj = new JsonData();
        obj.SetJsonType(JsonType.Object);
        foreach (var f in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            obj[f.Name] = ToJsonData(f.GetValue(value));
        foreach (var p in value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            if (p.CanRead && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0)
                obj[p.Name] = ToJsonData(p.GetValue(value));
        return obj;
    }

    public static T Load<T>(string key)
    {
        JsonData data = JsonMapper.ToObject(File.ReadAllText(FilePath(key)));
        if (!key.Contains("savelocation=resources")) data = data[0];
        return (T)FromJsonData(data, typeof(T));
    }

    static object FromJsonData(JsonData data, Type type)
    {
        if (data == null) return null;
        var culture = System.Globalization.CultureInfo.InvariantCulture;
        if (type == typeof(string)) return data.IsString ? (string)data : data.ToJson();
        if (type.IsEnum) return Enum.ToObject(type, (int)data);
        if (type.IsPrimitive)
        {
            object raw = data.IsBoolean ? (bool)data : data.IsDouble ? (double)data : data.IsLong ? (long)data : data.IsInt ? (int)data : (object)(string)data;
            return Convert.ChangeType(raw, type, culture);
        }
        if (type.IsArray)
        {
            var arr = Array.CreateInstance(type.GetElementType(), data.Count);
            for (int i = 0; i < data.Count; i++) arr.SetValue(FromJsonData(data[i], type.GetElementType()), i);
            return arr;
        }
        var instance = Activator.CreateInstance(type);
        if (instance is IDictionary dict)
        {
            var args = type.GetGenericArguments();
            foreach (string k in data.Keys)
                dict[args[0].IsEnum ? Enum.Parse(args[0], k) : Convert.ChangeType(k, args[0], culture)] = FromJsonData(data[k], args[1]);
            return dict;
        }
        if (instance is IList list)
        {
            for (int i = 0; i < data.Count; i++) list.Add(FromJsonData(data[i], type.GetGenericArguments()[0]));
            return list;
        }
        foreach (string k in data.Keys)
        {
            var f = type.GetField(k, BindingFlags.Public | BindingFlags.Instance);
            if (f != null) { f.SetValue(instance, FromJsonData(data[k], f.FieldType)); continue; }
            var p = type.GetProperty(k, BindingFlags.Public | BindingFlags.Instance);
            if (p != null && p.GetSetMethod() != null) p.SetValue(instance, FromJsonData(data[k], p.PropertyType));
        }
        return instance;
    }

    public static bool Exists(string key)
    {
        return File.Exists(FilePath(key));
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
