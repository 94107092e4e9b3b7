using UnityEngine;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// Whether pressure (3D touch) steers the hero, kept in PlayerPrefs.
    /// </summary>
    public class ThreeDTouchCtr : MonoBehaviour
    {
        public const string Enable3DTouchKey = "Enable3DTouch";

        public static ThreeDTouchCtr Instance;

        void Awake()
        {
            Instance = this;
        }

        public void Enable3DTouch(bool enable)
        {
            PlayerPrefs.SetInt(Enable3DTouchKey, enable ? 1 : 0);
        }
    }
}
