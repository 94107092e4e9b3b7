// Stand-in for TalkingData's game analytics SDK: each call is kept as a line in TalkingData.log in
// the data folder; the device id is made once per data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public enum AccountType
{
    ANONYMOUS
}

public static class TalkingDataGA
{
    /// <summary>
    /// Each call only appends a line to the local log, so nothing is sent over the network, unlike
    /// the SDK, which uploads its events.
    /// </summary>
    internal static void Record(string call, params object[] values)
    {
        string line = call + "(" + string.Join(", ", values.Select(Format)) + ")";
        File.AppendAllText(Path.Combine(Application.persistentDataPath, "TalkingData.log"), line + "\n");
    }

    static string Format(object v)
    {
        if (v is IDictionary<string, object> d) return "{" + string.Join(", ", d.Select(p => p.Key + ": " + p.Value)) + "}";
        return Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
    }

    public static void OnStart(string appId, string channelId) { Record("OnStart", appId, channelId); }
    public static void OnEnd() { Record("OnEnd"); }
    public static void OnEvent(string actionId, Dictionary<string, object> parameters) { Record("OnEvent", actionId, parameters); }

    public static string GetDeviceId()
    {
        string file = Path.Combine(Application.persistentDataPath, "TalkingData.id");
        if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
        return File.ReadAllText(file);
    }
}

public class TDGAAccount
{
    readonly string accountId;

    TDGAAccount(string accountId) { this.accountId = accountId; }

    public static TDGAAccount SetAccount(string accountId)
    {
        TalkingDataGA.Record("SetAccount", accountId);
        return new TDGAAccount(accountId);
    }

    public void SetAccountType(AccountType type) { TalkingDataGA.Record("SetAccountType", accountId, type); }
}

public static class TDGAItem
{
    public static void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency) { TalkingDataGA.Record("TDGAItem.OnPurchase", item, itemNumber, priceInVirtualCurrency); }
}

public static class TDGAMission
{
    public static void OnBegin(string missionId) { TalkingDataGA.Record("TDGAMission.OnBegin", missionId); }
    public static void OnCompleted(string missionId) { TalkingDataGA.Record("TDGAMission.OnCompleted", missionId); }
    public static void OnFailed(string missionId, string cause) { TalkingDataGA.Record("TDGAMission.OnFailed", missionId, cause); }
}

public static class TDGAVirtualCurrency
{
    public static void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType)
    {
        TalkingDataGA.Record("TDGAVirtualCurrency.OnChargeRequest", orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType);
    }

    public static void OnChargeSuccess(string orderId) { TalkingDataGA.Record("TDGAVirtualCurrency.OnChargeSuccess", orderId); }
}
