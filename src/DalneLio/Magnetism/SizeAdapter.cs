using UnityEngine;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// Scales a canvas or root to the screen against the 640x1136 design size.
    /// </summary>
    public class SizeAdapter : MonoBehaviour
    {
        public const float DesignWidth = 640f;
        public const float DesignHeight = 1136f;

        private float adapt = 1f;

        public void SetAdapt(float scale)
        {
            adapt = scale;
            transform.localScale = Vector3.one * adapt;
        }

        public void SetAdaptAddition(float rate)
        {
            transform.localScale = Vector3.one * adapt * rate;
        }

        /// <summary>
        /// Computed as DebugManager.TestSize does.
        /// </summary>
        public static float GetAdaptRate()
        {
            float h = DesignHeight;
            float w = DesignWidth;
            if (h / w > Screen.width / Screen.height)
            {
                return Screen.width * w / (Screen.height * h);
            }
            return Screen.height * h / (Screen.width * w);
        }
    }
}
