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
        /// The factor that fits the design into the screen: the ratio of the screen's shape (width
        /// over height) to the design's. 1 at 640x1136, less on a narrower screen, more on a wider one.
        /// </summary>
        public static float GetAdaptRate()
        {
            return ((float)Screen.width / Screen.height) / (DesignWidth / DesignHeight);
        }
    }
}
