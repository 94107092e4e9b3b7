// Stand-in for Android Native's local notifications, Google Cloud Messaging and popups. The
// scheduled notifications are kept, and written to Notifications.json in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

public class AndroidNotificationManager
{
    public class Scheduled
    {
        public int id;
        public string title;
        public string message;
        public string fireTime;
    }

    static AndroidNotificationManager manager;
    public static AndroidNotificationManager instance { get { return manager ?? (manager = new AndroidNotificationManager()); } }

    public List<Scheduled> ScheduledNotifications { get; } = new List<Scheduled>();
    int lastId;

    static AndroidNotificationManager()
    {
        Host.OnReset(() => manager = null);
    }

    void Write()
    {
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "Notifications.json"), JsonMapper.ToJson(ScheduledNotifications));
    }

    public int ScheduleLocalNotification(string title, string message, int seconds)
    {
        // The notification is only listed and written to the file, so nothing appears at fireTime,
        // unlike the plugin, which posts a system notification then.
        var n = new Scheduled { id = ++lastId, title = title, message = message, fireTime = DateTime.Now.AddSeconds(seconds).ToString("o") };
        ScheduledNotifications.Add(n);
        Write();
        return n.id;
    }

    public void CancelLocalNotification(int id, bool clearFromPrefs = true)
    {
        ScheduledNotifications.RemoveAll(n => n.id == id);
        Write();
    }

    public void CancelAllLocalNotifications()
    {
        ScheduledNotifications.Clear();
        Write();
    }
}

public class GP_GCM_RegistrationResult
{
    public bool isSuccess { get; internal set; }
}

/// <summary>No push service is reached: registration never answers and no message arrives.</summary>
public class GoogleCloudMessageService
{
    static readonly GoogleCloudMessageService service = new GoogleCloudMessageService();
    public static GoogleCloudMessageService instance { get { return service; } }

    public static event Action<GP_GCM_RegistrationResult> ActionCMDRegistrationResult;
    public static event Action<string> ActionCouldMessageLoaded;

    public string registrationId { get; private set; } = string.Empty;
    public string lastMessage { get; private set; } = string.Empty;
}

public static class AN_PoupsProxy
{
    public static void showMessage(string title, string message)
    {
        // The title and message only go to the log, while the plugin's call shows an Android
        // dialog on the device.
        Debug.Log("[popup] " + title + ": " + message);
    }
}
