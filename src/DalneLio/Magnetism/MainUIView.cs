using UnityEngine;
using UnityEngine.UI;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// The menu's bar: the player's diamonds and energy, kept current by the model's signals, how
    /// far the next point of energy has come back, and the daily missions' mark when one is finished.
    /// </summary>
    public class MainUIView : MonoBehaviour
    {
        public Text MoneyText;
        public Text HealthText;
        public Image HealthRecoverBar;
        public GameObject MissionMark;

        void Awake()
        {
            SignalManager.ChangeMoneyNumSignal.AddListener(OnMoneyChanged);
            SignalManager.ChangeHealthNumSignal.AddListener(OnHealthChanged);
            SignalManager.RefreshMissionSignal.AddListener(OnMissionChanged);
            OnMissionChanged();
            OnMoneyChanged(PlayerModel.Instance.MoneyNum);
            OnHealthChanged(PlayerModel.Instance.CurrentHealth);
        }

        void Update()
        {
            HealthRecoverBar.fillAmount = TimeManager.GetHealthRecoverRemainPercent();
        }

        void OnDestroy()
        {
            SignalManager.ChangeMoneyNumSignal.RemoveListener(OnMoneyChanged);
            SignalManager.ChangeHealthNumSignal.RemoveListener(OnHealthChanged);
            SignalManager.RefreshMissionSignal.RemoveListener(OnMissionChanged);
        }

        private void OnMissionChanged()
        {
            MissionMark.SetActive(Menu.DailyMissionModel.Instance.HasMissionFinished());
        }

        private void OnMoneyChanged(int money)
        {
            MoneyText.text = money.ToString();
        }

        private void OnHealthChanged(int health)
        {
            HealthText.text = string.Format("{0}/{1}", health, GameConfigModel.Instance.HealthMax);
        }
    }
}
