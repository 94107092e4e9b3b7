/*
 * Keeps today's daily missions as a map from template index to progress, saved with ES2 and
 * announced through RefreshMissionSignal after each change. InitDailyMissionModel must run first:
 * it rebuilds the singleton, which loads the templates, and restores the saved mission map and
 * ad-watch count. An instance made only by the Instance getter has no mission map.
 * RefreshDailyMission draws a new set of three, the Proceed methods raise the progress of matching
 * shown missions, and GetMissisonReward marks a mission with MissionDoneFlag, after which no
 * progress update touches it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace DalneLio.Magnetism.Menu
{
    /// <summary>
    /// 每日任务Model
    /// </summary>
    public class DailyMissionModel
    {

        /// <summary>
        /// 静态常量
        /// </summary>
        //最多显示的任务数量
        public const int ShowMissionNum = 3;
        //任务完成状态
        public const int MissionDoneFlag = -1;


        /// <summary>
        /// 保存数据用key
        /// </summary>
        const string MissionArrKey = "MissionArrKey";
        const string AdsLookKey = "AdsLookKey";

        /// <summary>
        /// 单例
        /// </summary>

        private DailyMissionModel() {
            //读取配置表
            MissionTemplates = StorageDataUtil.LoadConfigs<DailyMissionConfigData>();
        }
        private static DailyMissionModel instance;
        public static DailyMissionModel Instance {
            get {
                if (instance == null) {
                    instance = new DailyMissionModel();
                }
                return instance;
            }
        }

        /// <summary>
        /// The setter AdsLookNum saves this value, while InitDailyMissionModel writes the field
        /// directly, so loading does not save it again.
        /// </summary>
        private int adsLookNum;
        public int AdsLookNum {
            set
            {
                adsLookNum = value;
                ES2.Save(adsLookNum, AdsLookKey);
            }
            get
            {
                return adsLookNum;
            }
        }

        /// <summary>
        /// 初始化DailyMissionModel
        /// </summary>
        public static void InitDailyMissionModel(int adsHealthPayback, int adsHealthLimit,int resetDelayHour)
        {
            // Replaces any existing instance, so progress held by an earlier instance is dropped
            // in favour of the saved ES2 data.
            instance = new DailyMissionModel();
            Instance.AdsHealthPayback = adsHealthPayback;
            Instance.AdsHealthLimit = adsHealthLimit;
            Instance.ResetDelayHour = resetDelayHour;
            //尝试从ES2读取之前记录的MissionArr
            if (ES2.Exists(MissionArrKey))
            {
                Instance.MissionShowedToday = ES2.LoadDictionary<int, int>(MissionArrKey);
            }
            else
            {
                Instance.MissionShowedToday = new Dictionary<int, int>();
            }

            //尝试从ES2读取观看广告次数记录
            if (ES2.Exists(AdsLookKey))
            {
                //ES2读取存在广告观看次数记录
                Instance.adsLookNum = ES2.Load<int>(AdsLookKey);
            }
            else
            {
                //ES2读取不存在,次数设为默认的最大次数
                Instance.adsLookNum = Instance.AdsHealthLimit;
            }
        }


        #region 初始化,每日刷新
        /// <summary>
        /// 广告观看次数发放量
        /// </summary>
        /// <value>The ads look value.</value>
        public int AdsHealthPayback { set; get; }

        /// <summary>
        /// 广告观看次数上限
        /// </summary>
        /// <value>The ads look value.</value>
        public int AdsHealthLimit { set; get; }

        /// <summary>
        /// 刷新延时时间(现在调用此方法为注册时,不延时)
        /// </summary>
        /// <value>The refresh delay time.</value>
        public int ResetDelayHour { set; get; }


        /// <summary>
        /// 今日显示的任务
        /// KEY : 任务表里任务的位置
        /// </summary>
        public Dictionary<int, int> MissionShowedToday { set; get; }


        /// <summary>
        /// 数据表内容
        /// </summary>
        public DailyMissionConfigData[] MissionTemplates { get; set; }


        /// <summary>
        /// 刷新每日任务数据
        /// </summary>
        public void RefreshDailyMission()
        {
            // Forced templates are added before random ones, so they all get a slot as long as no
            // more than three are forced.
            MissionShowedToday.Clear();

            AddFullWeightMission();
            AddLeftWeightMission();
            //保存数据
            ES2.Save(MissionShowedToday, MissionArrKey);
            // Goes through the setter, so the reset count is saved as well.
            AdsLookNum = AdsHealthLimit;
            SignalManager.RefreshMissionSignal.Dispatch();
        }

        /// <summary>
        /// 选定必须选中的任务,为了满足某种需求
        /// </summary>
        void AddFullWeightMission() {
            // Only a weight of exactly 100 counts, and templates are taken in table order; if four
            // qualify, the first three fill every slot and the fourth is skipped.
            for (int i = 0; i < MissionTemplates.Length; i++)
            {
                if (MissionTemplates[i].RandomWeight.Equals(100))
                {
                    if (MissionShowedToday.Count >= ShowMissionNum)
                    {
                        //如果数量不够了,就不能再添加
                        return;
                    }
                    else
                    {
                        MissionShowedToday.Add(i, 0);
                    }
                }
            }
        }

        /// <summary>
        /// 选定剩下的任务 , 如果没有选满3个, 重复进行随机过程
        /// </summary>
        void AddLeftWeightMission()
        {
            // Picks uniform random template indices, ignoring RandomWeight, and retries on
            // duplicates. The loop ends only once three distinct indices are held, so the table
            // needs at least ShowMissionNum templates.
            while (MissionShowedToday.Count < ShowMissionNum)
            {
                var randomNum = UnityEngine.Random.Range(0, MissionTemplates.Length);
                if (!MissionShowedToday.ContainsKey(randomNum))
                {
                    //如果数量不够了 , 且不包含,就尝试添加
                    MissionShowedToday.Add(randomNum, 0);
                }
            }
        }
        #endregion


        #region///相关功能完术数量增加
        //观看广告数+1
        public void ProceedWatchAdds(int id)
        {
            UpdateProgressSelfIncrease(id);
        }
        //是否已分享图片
        public void ProceedShareGame(int id)
        {
            UpdateProgressSelfIncrease(id);
        }
        //新日间章节完术
        public void ProceedCompleteNewSection(int sectionID, int star, PlayMode model)
        {
            // Progress counts only when the finished section is the player's current newest one
            // for that mode; Endless and other modes never count.
            switch (model)
            {
                case PlayMode.Day:
                    if (sectionID.Equals(PlayerModel.Instance.NewDaySection))
                    {
                        ProceedNewSection(star, DailyMissionType.CompleteDayNewSection);
                    }
                    break;
                case PlayMode.Night:
                    if (sectionID.Equals(PlayerModel.Instance.NewNightSection))
                    {
                        ProceedNewSection(star, DailyMissionType.CompleteNightNewSection);
                    }
                    break;
                case PlayMode.Endless:
                    break;
                default:
                    break;
            }

        }
        void ProceedNewSection(int star, DailyMissionType type)
        {
            Array.ForEach(MissionTemplates, (sender) =>
            {
                int missionProg;
                // The map is keyed by template index, not by sender.ID. MissionParams[2] is the
                // exact star count required, not a minimum.
                int index = Array.IndexOf(MissionTemplates, sender);
                // Example: clearing the newest day section with 3 stars raises every shown
                // CompleteDayNewSection mission whose MissionParams[2] is 3 and that is not yet
                // flagged done.
                if (MissionShowedToday.TryGetValue(index, out missionProg) && sender.MissionType == type && star.Equals(sender.MissionParams[2]) && missionProg != MissionDoneFlag)
                {
                    UpdateMissionProgressTo(index, ++missionProg);

                }
            });
        }

        //全部任务达标领取奖励
        public void ProceedCompleteAllMission(int id)
        {
            UpdateProgressSelfIncrease(id);
        }
        //完成章节数
        public void ProceedFinishSections(int id)
        {
            UpdateProgressSelfIncrease(id);
        }

        //相应对任务的进度增加
        void UpdateProgressSelfIncrease(int id, int progAdd = 1)
        {
            int currProg;
            // id is the template index used as the key. A mission not shown today or already
            // flagged done is left alone; otherwise progress 1 becomes 2 with the default step.
            if (MissionShowedToday.TryGetValue(id, out currProg) && currProg != MissionDoneFlag)
            {
                currProg += progAdd;
                UpdateMissionProgressTo(id, currProg);
            }

        }

        void UpdateMissionProgressTo(int id, int prog)
        {
            int currProg;
            // The done check is repeated here, so no caller can overwrite a rewarded mission's -1;
            // each accepted change is saved and signalled at once.
            if (MissionShowedToday.TryGetValue(id, out currProg) && currProg != MissionDoneFlag)
            {
                MissionShowedToday[id] = prog;
                ES2.Save(MissionShowedToday, MissionArrKey);
                SignalManager.RefreshMissionSignal.Dispatch();
            }

        }


        /// <summary>
        /// 获取任务奖励后置标志后调用
        /// </summary>

        public void GetMissisonReward(int id)
        {
            // Sets the flag without checking progress, then advances the entry keyed 3 through
            // ProceedCompleteAllMission before the final signal.
            MissionShowedToday[id] = MissionDoneFlag;
            ES2.Save(MissionShowedToday, MissionArrKey);
            Instance.ProceedCompleteAllMission(3);
            SignalManager.RefreshMissionSignal.Dispatch();
        }

        //任务已完成
        public bool HasMissionFinished()
        {
            // Returns true if any shown mission has reached its MissionParams[1] target, for
            // example progress 5 against a target of 5. Rewarded missions hold -1, so they never
            // count here, and an empty map gives false.
            foreach (var item in MissionShowedToday)
            {
                int missionNeed = MissionTemplates[item.Key].MissionParams[1];
                int progress = item.Value;
                if (progress >= missionNeed)
                {
                    return true;
                }
            }
            return false;
        }

        public bool AreAllMissionRewarded()
        {
            // Returns true only if every shown mission holds MissionDoneFlag, and also when the
            // map is empty.
            foreach (var item in MissionShowedToday)
            {
                int missionNeed = MissionTemplates[item.Key].MissionParams[1];
                int progress = item.Value;
                if (progress != MissionDoneFlag)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion
    }
}
