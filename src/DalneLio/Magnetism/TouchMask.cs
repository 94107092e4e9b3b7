/*
 * Holds the single touch-blocking object. The first instance becomes Instance, and any later one
 * removes its own component. SwichTouchMask shows or hides the mask, and when asked to and the
 * Menu scene is active, it sets EasyTouch UI compatibility to the same value.
 */
using UnityEngine;

namespace DalneLio.Magnetism
{
    public class TouchMask : MonoBehaviour
    {

        public static TouchMask Instance;
        public GameObject TouchMaskGO;

        void Awake()
        {
            if (Instance != null)
            {
                Destroy(this);
            }
            else
            {
                Instance = this;
            }

        }

        public void SwichTouchMask(bool enable, bool changeEasyTouch = false)
        {
            TouchMaskGO.SetActive(enable);

            if (changeEasyTouch && GameSceneManager.Instance.CurrentScene == GameScene.Menu)
            {
                EasyTouch.SetUICompatibily(enable);
            }
        }

        void OnDestroy()
        {
            // Clears Instance only when it points to this one, so a removed duplicate leaves it
            // unchanged.
            if (Instance == this)
                Instance = null;
        }
    }

}
