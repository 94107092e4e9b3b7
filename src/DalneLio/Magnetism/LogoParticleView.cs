/*
 * Keeps the logo particles from emitting until the end of the first frame. Awake turns emission
 * off, and the coroutine started in Start waits for WaitForEndOfFrame before turning it back on.
 */
using UnityEngine;
using System.Collections;

namespace DalneLio.Magnetism
{
    public class LogoParticleView : MonoBehaviour {

        public ParticleSystem ps;


        void Awake()
        {
            ps.enableEmission = false;
        }


        void Start () {
            StartCoroutine(CoEmiision());
    	}

        IEnumerator CoEmiision()
        {
            yield return new WaitForEndOfFrame();
            ps.enableEmission = true;
        }

    }
}
