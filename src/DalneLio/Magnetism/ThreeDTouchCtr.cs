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

        public bool Is3DTouchEnabled { get; private set; }

        void Awake()
        {
            Instance = this;
            Is3DTouchEnabled = PlayerPrefs.GetInt(Enable3DTouchKey, 0) == 1;
        }

        public void Enable3DTouch(bool enable)
        {
            Is3DTouchEnabled = enable;
            PlayerPrefs.SetInt(Enable3DTouchKey, enable ? 1 : 0);
        }
    }
}
