// Stand-in for NativeShare, the system share sheet: it records each share (a JSON line in
// NativeShare.log in the data folder) and answers success.
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

public static class NativeShare
{
    public static void Share(string body, string subject, string imagePath, string url, Action<bool> callback)
    {
        var record = new Dictionary<string, string>
        {
            { "body", body }, { "subject", subject }, { "image", imagePath }, { "url", url }
        };
        File.AppendAllText(Path.Combine(Application.persistentDataPath, "NativeShare.log"), JsonMapper.ToJson(record) + "\n");
        if (callback != null) callback(true);
    }
}
