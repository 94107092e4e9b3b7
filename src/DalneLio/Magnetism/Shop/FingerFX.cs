using UnityEngine;

namespace DalneLio.Magnetism.Shop
{
    /// <summary>
    /// A finger effect: it follows the finger in battle; the shop keeps only its look.
    /// </summary>
    public class FingerFX : MonoBehaviour
    {
        public ParticleSystem Effect;

        void Start()
        {
            if (Effect != null)
            {
                Effect.Play();
            }
        }
    }
}
