/*
 * Reports gameplay, ad, purchase and sharing events to TalkingData analytics through a lazily
 * created singleton. TD_SectionBattle builds a readable level name and feeds it to mission
 * tracking and to two daily counters: CountByPeople for first entries, wins and losses per section
 * per day, and CountByModel for play and win counts per mode. The CheckIsFirestCountToday
 * overloads hold the once-per-day state, one in PlayerPrefs keyed by CHECK_PROGRAM name and one in
 * ES2 lists keyed by BATTLE_PROGRESS name, so renaming those enum members loses the stored
 * records.
 */
namespace DalneLio.Magnetism {
    using UnityEngine;
    using System.Collections.Generic;
    using DalneLio.Magnetism.Shop;
    public class TalkingDataManager {
        private TalkingDataManager() { }
        private static TalkingDataManager instance = null;
        public static TalkingDataManager Instance {
            get {
                if (instance == null) {
                    instance = new TalkingDataManager();
                }
                return instance;
            }
        }
        public enum BATTLE_PROGRESS { BEGIN, COMPLETE, FAILED }
        public enum UNLOCK_TYPE { MAP, SECTION }
        public enum SUPPLY_BY_TYPE { ADS, DIAMOND }
        private enum CHECK_PROGRAM { ENDLESSPLAY, DAYPLAY, NIGHTPLAY, SHAREGAME }
        /// <summary>
        /// Both ad methods send the same AdsPlay event and differ only in the parameter key.
        /// </summary>
        public void TD_VideoAdsPlay()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("VideoAdsPlay", "VideoAdsPlayCount");
            TalkingDataGA.OnEvent("AdsPlay", dic);
        }
        public void TD_InterstitialAdsPlay()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("InterstitialAdsPlay", "InterstitialAdsPlayCount");
            TalkingDataGA.OnEvent("AdsPlay", dic);
        }
        public void TD_DecorationPurchase(DecorationConfigData item, int itemNum = 1)
        {
            DebugManager.Instance.AppendMsg("Buy item " + item.DecorationName);
            // The item name is the Simplified Chinese name with the type in parentheses, and
            // ObtainLimit goes in the third, price argument.
            TDGAItem.OnPurchase(item.DecorationName.SimplifiedChinese + "(" + item.DecorationType.ToString() + ")",itemNum, item.ObtainLimit);
            DJTJMgr.Instance.Consume();
        }
        public void TD_UnlockPurchase(UNLOCK_TYPE type, int label, double cost = 0)
        {
            string unlockName = string.Empty;
            double payCost = cost;
            switch (type)
            {
                case UNLOCK_TYPE.MAP:
                    // MAP labels are zero-based: label 0 reports 解锁地图1 at the given cost.
                    unlockName = "解锁地图" + (label + 1);
                    payCost = cost;
                    break;
                case UNLOCK_TYPE.SECTION:
                    // SECTION labels are section ids: 305 reports 解锁关卡地图3, and the price comes
                    // from SectionUnlockCost whatever cost was passed.
                    unlockName = "解锁关卡地图" + (label / 100);
                    payCost = GameConfigModel.Instance.SectionUnlockCost;
                    break;
            }
            TDGAItem.OnPurchase(unlockName, 1, payCost);

            DJTJMgr.Instance.Consume();
        }
        public void TD_SectionBattle(int sectionID, BATTLE_PROGRESS progress, PlayMode mode, string explain = "过关失败")
        {
            string eventName = string.Empty;
            switch (mode)
            {
                case PlayMode.Day:
                    eventName += "[正常模式]";
                    break;
                case PlayMode.Night:
                    eventName += "[黑夜模式]";
                    break;
                case PlayMode.Endless:
                    eventName += "[无尽模式]";
                    break;
            }
            // The map is sectionID / 100 and the level is the remainder plus one in two digits, so
            // Day mode with 205 gives [正常模式]地图2关卡06.
            eventName += "地图" + (sectionID / 100) + "关卡" + ((sectionID % 100) + 1).ToString("00");
            // Runs for every progress and before the mission call, so per-section daily counts are
            // taken for failures too.
            CountByPeople(sectionID, eventName, progress, mode);
            // BEGIN counts by mode before OnBegin, COMPLETE counts after OnCompleted, and FAILED
            // does not count by mode.
            switch (progress)
            {
                case BATTLE_PROGRESS.BEGIN:
                    CountByModel(mode, progress);
                    TDGAMission.OnBegin(eventName);
                    break;
                case BATTLE_PROGRESS.COMPLETE:
                    TDGAMission.OnCompleted(eventName);
                    CountByModel(mode, progress);
                    // Only the exact string "3" sends FullStarPassSection. Endless mode adds no
                    // entry, so in that case the event goes out with an empty dictionary.
                    if (explain.Equals("3"))
                    {
                        Dictionary<string, object> dic = new Dictionary<string, object>();
                        switch (mode)
                        {
                            case PlayMode.Day:
                                dic.Add("DayMode", eventName);
                                break;
                            case PlayMode.Night:
                                dic.Add("NightMode", eventName);
                                break;
                        }
                        TalkingDataGA.OnEvent("FullStarPassSection", dic);
                    }
                    break;
                case BATTLE_PROGRESS.FAILED:
                    // explain is passed on as the failure reason and defaults to 过关失败.
                    TDGAMission.OnFailed(eventName, explain);
                    break;
            }
        }
        /// <summary>
        /// Each BEGIN or COMPLETE adds a CountByTimes entry. The CountByUser_WIN key is added only
        /// on the first win of the calendar day for that mode. Any other progress adds nothing, but
        /// the event is still sent.
        /// </summary>
        private void CountByModel(PlayMode mode, BATTLE_PROGRESS progress)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            switch (mode)
            {
                case PlayMode.Day:
                    if (progress == BATTLE_PROGRESS.BEGIN)
                    {
                        dic.Add("CountByTimes_IN", "DayModel");
                    }
                    else if (progress == BATTLE_PROGRESS.COMPLETE)
                    {
                        dic.Add("CountByTimes_WIN", "DayModel");
                        if (CheckIsFirestCountToday(CHECK_PROGRAM.DAYPLAY))
                        {
                            dic.Add("CountByUser_WIN", "DayModel");
                        }
                    }
                    break;
                case PlayMode.Night:
                    if (progress == BATTLE_PROGRESS.BEGIN)
                    {
                        dic.Add("CountByTimes_IN", "NightModel");
                    }
                    else if (progress == BATTLE_PROGRESS.COMPLETE)
                    {
                        dic.Add("CountByTimes_WIN", "NightModel");
                        if (CheckIsFirestCountToday(CHECK_PROGRAM.NIGHTPLAY))
                        {
                            dic.Add("CountByUser_WIN", "NightModel");
                        }
                    }
                    break;
                case PlayMode.Endless:
                    if (progress == BATTLE_PROGRESS.BEGIN)
                    {
                        dic.Add("CountByTimes_IN", "EndlessModel");
                    }
                    else if (progress == BATTLE_PROGRESS.COMPLETE)
                    {
                        dic.Add("CountByTimes_WIN", "EndlessModel");
                        if (CheckIsFirestCountToday(CHECK_PROGRAM.ENDLESSPLAY))
                        {
                            dic.Add("CountByUser_WIN", "EndlessModel");
                        }
                    }
                    break;
            }
            TalkingDataGA.OnEvent("ModelDailyCount", dic);
        }
        /// <summary>
        /// Only Day mode fills the dictionary, with one entry the first time a section reaches the
        /// given progress that day. Night and Endless send SectionPeopleDailyCount with no
        /// parameters.
        /// </summary>
        private void CountByPeople(int secitonId, string sectionName, BATTLE_PROGRESS progress, PlayMode mode = PlayMode.Day)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            switch (mode)
            {
                case PlayMode.Day:
                    switch (progress)
                    {
                        case BATTLE_PROGRESS.BEGIN:
                            if (CheckIsFirestCountToday(progress, secitonId))
                            {
                                dic.Add("DaySection_IN", sectionName);
                            }
                            break;
                        case BATTLE_PROGRESS.COMPLETE:
                            if (CheckIsFirestCountToday(progress, secitonId))
                            {
                                dic.Add("DaySection_WIN", sectionName);
                            }
                            break;
                        case BATTLE_PROGRESS.FAILED:
                            if (CheckIsFirestCountToday(progress, secitonId))
                            {
                                dic.Add("DaySection_LOSE", sectionName);
                            }
                            break;
                    }
                    break;
            }
            TalkingDataGA.OnEvent("SectionPeopleDailyCount", dic);
        }
        public void TD_SupplyEnergy(SUPPLY_BY_TYPE type)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            switch (type)
            {
                case SUPPLY_BY_TYPE.ADS:
                    dic.Add("SupplyByAds", "SupplyByAdsCount");
                    break;
                case SUPPLY_BY_TYPE.DIAMOND:
                    dic.Add("SupplyByDiamond", "SupplyByDiamondCount");
                    break;
            }
            TalkingDataGA.OnEvent("SupplyEnergy", dic);
        }
        /// <summary>
        /// Sends SharedPeople at most once per device per calendar day.
        /// </summary>
        public void TD_ShareGame()
        {
            if (CheckIsFirestCountToday(CHECK_PROGRAM.SHAREGAME))
            {
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic.Add("SharedPeople", "SharedPeopleNum");
                TalkingDataGA.OnEvent("SharedPeople", dic);
            }
        }
        private bool CheckIsFirestCountToday(CHECK_PROGRAM program)
        {
            // Turns the date into an int from MMdd: 7 March gives "0307", then 307. The year is
            // not part of it.
            int today = int.Parse(TimeUtility.Now().ToString("MMdd"));
            int query = PlayerPrefs.GetInt(program.ToString(), 0);
            if (today == query)
            {
                return false;
            }
            // Records today before returning true, so later calls the same day return false.
            PlayerPrefs.SetInt(program.ToString(), today);
            return true;
        }
        private bool CheckIsFirestCountToday(BATTLE_PROGRESS progress, int sectionId)
        {
            int today = int.Parse(TimeUtility.Now().ToString("MMdd"));
            int recordDay;
            // One list per progress, such as SectionPeopleDataCOMPLETE. Element 0 holds the day
            // negated, and the rest are section ids already counted that day.
            string storeTag = string.Format("SectionPeopleData{0}", progress.ToString());
            if (ES2.Exists(storeTag))
            {
                List<int> list = ES2.LoadList<int>(storeTag);
                // The day is stored negative so the Contains check below never matches it against
                // a positive section id; Abs recovers it.
                recordDay = Mathf.Abs(list[0]);
                if (today == recordDay)
                {
                    // With list [-307, 105] on day 307, section 105 returns false, and section 106
                    // is appended and returns true.
                    if (list.Contains(sectionId))
                    {
                        return false;
                    }
                    else
                    {
                        list.Add(sectionId);
                        ES2.Save(list, storeTag);
                        return true;
                    }
                }
                else
                {
                    // A different day restarts the list with the new day and this section, such as
                    // [-308, 106].
                    list.Clear();
                    list.Add(today * -1);
                    list.Add(sectionId);
                    ES2.Save(list, storeTag);
                    return true;
                }
            }
            else
            {
                ES2.Save(new List<int>() { today * -1, sectionId }, storeTag);
                return true;
            }
        }
    }
}
