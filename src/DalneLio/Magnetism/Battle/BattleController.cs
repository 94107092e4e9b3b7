using System;

namespace DalneLio.Magnetism.Battle
{
    /// <summary>
    /// The running battle: starting it tells every moving part through GameStartEvent.
    /// </summary>
    public class BattleController
    {
        private static BattleController instance;

        public static BattleController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BattleController();
                }
                return instance;
            }
        }

        public event Action GameStartEvent;

        /// <summary>
        /// Forgets the last battle, with its listeners.
        /// </summary>
        public static void ClearBattleController()
        {
            instance = null;
        }

        public void StartGame()
        {
            if (GameStartEvent != null)
            {
                GameStartEvent();
            }
        }
    }
}
