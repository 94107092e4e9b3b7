using UnityEngine;

namespace DalneLio.Magnetism.Battle
{
    /// <summary>
    /// The hero's skills in battle and the battle UI that shows them.
    /// </summary>
    public class HeroSkillCtr : MonoBehaviour
    {
        public static HeroSkillCtr Instance;

        public SectionUIView sectionUI;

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
