using UnityEngine;

namespace DalneLio.Magnetism.Battle
{
    /// <summary>
    /// The endless mode; its score is what the share text quotes.
    /// </summary>
    public class EndlessBattleController : MonoBehaviour
    {
        public static EndlessBattleController Instance;

        public int Score { get; set; }

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
