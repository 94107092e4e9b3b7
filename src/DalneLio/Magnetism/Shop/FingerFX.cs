using UnityEngine;

namespace DalneLio.Magnetism.Shop
{
    /// <summary>
    /// A finger effect's view: it plays its particles. The shop's preview shows a copy without it.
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
