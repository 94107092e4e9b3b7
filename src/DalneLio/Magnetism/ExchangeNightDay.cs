/*
 * Shows the day or night sprite on the assigned SpriteRenderer. It subscribes to the mode-change
 * signal in Awake, applies the battle manager's current mode in Start so the sprite is right
 * before any signal arrives, and unsubscribes on destroy. Modes other than Day and Night leave the
 * sprite unchanged.
 */
using DalneLio.Magnetism.Battle;
using UnityEngine;

namespace DalneLio.Magnetism
{
    public class ExchangeNightDay : MonoBehaviour
    {

        public SpriteRenderer spriteRenderer;

        public Sprite DaySprite;
        public Sprite NightSprite;

        public void Awake()
        {
            SignalManager.ExChangeModeSignal.AddListener(OnExChangeMode);
        }
        // Use this for initialization
        void Start()
        {
            OnExChangeMode(BattleManager.Instance.CurrentPlayMode);
        }

        void OnExChangeMode(PlayMode mode)
        {
            switch (mode)
            {
                case PlayMode.Day:
                    spriteRenderer.sprite = DaySprite;
                    break;
                case PlayMode.Night:
                    spriteRenderer.sprite = NightSprite;
                    break;
                default:
                    break;
            }
        }

        void OnDestroy()
        {
            SignalManager.ExChangeModeSignal.RemoveListener(OnExChangeMode);
        }

    }

}
