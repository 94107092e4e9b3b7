/*
 * Fills a fixed set of row transforms with today's missions, in the order the model's
 * MissionShowedToday yields them, and redraws them on each RefreshMissionSignal, which it listens
 * to from Start until destroyed. Rows must hold at least as many entries as missions shown today.
 * A row's state comes from the mission's stored value: MissionDoneFlag means claimed, a value at
 * or past the goal opens Claim, and below it a share mission offers Share. Share passes a
 * successful share to the model; Claim pays MissionParams[0] diamonds into PlayerModel, saves,
 * then reports the claim to the model.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalneLio.Magnetism.Menu
{
    /// <summary>
    /// The day's missions, a row each: the content and the progress against the goal, a Share
    /// button on the share mission, a Claim button once the goal is reached, and Done once claimed.
    /// </summary>
    public class DailyMissionWindowView : MonoBehaviour
    {
        public Transform[] Rows;

        void Start()
        {
            SignalManager.RefreshMissionSignal.AddListener(Refresh);
            Refresh();
        }

        void OnDestroy()
        {
            SignalManager.RefreshMissionSignal.RemoveListener(Refresh);
        }

        void Refresh()
        {
            DailyMissionModel model = DailyMissionModel.Instance;
            int row = 0;
            foreach (var mission in model.MissionShowedToday)
            {
                int id = mission.Key;
                DailyMissionConfigData template = model.MissionTemplates[id];
                int goal = template.MissionParams[1];
                bool done = mission.Value == DailyMissionModel.MissionDoneFlag;
                Transform item = Rows[row++];
                item.Find("Content").GetComponent<Text>().text = template.Content.CurrentString;
                // Progress is capped at the goal, so 5 of goal 3 shows 3/3; once claimed, the
                // stored value is the done flag, so the goal is shown instead.
                item.Find("Progress").GetComponent<Text>().text = string.Format("{0}/{1}", done ? goal : System.Math.Min(mission.Value, goal), goal);
                item.Find("Done").gameObject.SetActive(done);
                SetButton(item.Find("ShareButton"), !done && mission.Value < goal && template.MissionType == DailyMissionType.ShareGame, () => Share(id));
                SetButton(item.Find("ClaimButton"), !done && mission.Value >= goal, () => Claim(id));
            }
        }

        static void SetButton(Transform button, bool shown, UnityEngine.Events.UnityAction onClick)
        {
            button.gameObject.SetActive(shown);
            var clicked = button.GetComponent<Button>().onClick;
            // Rows are reused on each refresh, so old handlers are cleared first; otherwise one
            // tap would run every earlier closure.
            clicked.RemoveAllListeners();
            clicked.AddListener(onClick);
        }

        void Share(int id)
        {
            ShareSDKManager.Instance.OnClickShareMission(isSuccess =>
            {
                if (isSuccess)
                {
                    DailyMissionModel.Instance.ProceedShareGame(id);
                }
            });
        }

        /// <summary>
        /// Pays the mission's diamonds (MissionParams[0]) and marks it claimed.
        /// </summary>
        void Claim(int id)
        {
            PlayerModel.Instance.MoneyNum += DailyMissionModel.Instance.MissionTemplates[id].MissionParams[0];
            PlayerModel.Instance.SavePlayerModel();
            DailyMissionModel.Instance.GetMissisonReward(id);
        }
    }
}
