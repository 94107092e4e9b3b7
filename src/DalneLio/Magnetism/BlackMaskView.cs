/*
 * Drives a full-screen mask image across scene changes. FadeOut shows the mask transparent,
 * captures the rendered frame into a texture used as the mask's sprite, dispatches
 * CaptureFinishSignal, then tweens the mask to black. FadeIn tweens it back to clear and hides it
 * when done. Both take their durations from GameSceneManager.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// The black mask between scenes: FadeOut captures the screen, tells the scene manager through
    /// CaptureFinishSignal and darkens; FadeIn clears it again.
    /// </summary>
    public class BlackMaskView : MonoBehaviour
    {
        public static BlackMaskView Instance;

        public Image MaskImage;

        /// <summary>
        /// The one running colour tween; each new fade kills it first, so a FadeIn started during a
        /// FadeOut takes over.
        /// </summary>
        private Tweener tweener;

        void Awake()
        {
            Instance = this;
            // Starts hidden until a fade shows it.
            MaskImage.gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
            if (tweener != null)
            {
                tweener.Kill();
            }
        }

        public void FadeOut()
        {
            StartCoroutine(CoFadeOut());
        }

        private IEnumerator CoFadeOut()
        {
            MaskImage.gameObject.SetActive(true);
            MaskImage.color = Color.clear;
            // ReadPixels reads what has been rendered, so the capture waits until the frame has
            // finished drawing.
            yield return new WaitForEndOfFrame();
            Texture2D capture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            capture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            capture.Apply();
            // The image colour tints the captured sprite: clear hides it, and tweening to black
            // darkens it fully.
            MaskImage.sprite = Sprite.Create(capture, new Rect(0, 0, capture.width, capture.height), new Vector2(0.5f, 0.5f));
            SignalManager.CaptureFinishSignal.Dispatch();
            // Only the fade in hides the mask at the end; after fading out it stays black until
            // FadeIn.
            Fade(Color.black, GameSceneManager.Instance.FadeOutTime, false);
        }

        public void FadeIn()
        {
            MaskImage.gameObject.SetActive(true);
            Fade(Color.clear, GameSceneManager.Instance.FadeInTime, true);
        }

        private void Fade(Color target, float time, bool hideAfter)
        {
            if (tweener != null)
            {
                tweener.Kill();
            }
            tweener = MaskImage.DOColor(target, time).OnComplete(() =>
            {
                if (hideAfter)
                {
                    MaskImage.gameObject.SetActive(false);
                }
            });
        }
    }
}
