using UnityEngine;
using UnityEngine.UI;

namespace DalneLio.Magnetism.Battle
{
    /// <summary>
    /// The battle's buttons; the invincible button shows the skill points left.
    /// </summary>
    public class SectionUIView : MonoBehaviour
    {
        public Button InvincibleButton;
        public Text InvincibleNumText;

        void Start()
        {
            SetInvincibleButtonState();
        }

        /// <summary>
        /// Plays the section again: this battle UI goes and the section is rebuilt in place.
        /// </summary>
        public void OnClickRestart()
        {
            Destroy(gameObject);
            GameTotalManager.Instance.RestartBattleSceneLoadHandler();
        }

        /// <summary>
        /// Leaves the battle for the menu, whose map shows the map of the section left.
        /// </summary>
        public void OnClickBack()
        {
            GameSceneManager.Instance.ChangeScene(GameScene.Menu, null, true, true, true);
        }

        public void SetInvincibleButtonState()
        {
            int invincibleNum = PlayerModel.Instance.InvincibleNum;
            InvincibleNumText.text = invincibleNum.ToString();
            InvincibleButton.interactable = invincibleNum > 0;
        }
    }
}
