/*
 * On-screen message text with two modes. ShowToast fades in over 0.2 s, holds for ToastTime, fades
 * out and hides. ShowMsg pulses the text until HideMsg deactivates it. Instance points to the
 * component that ran Awake most recently.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace DalneLio.Magnetism
{
    public class ToastView : MonoBehaviour
    {
        public Text MessageTxt;
        public float ToastTime = 3.0F;
        private Sequence seq;
        private Tweener twe;

        public static ToastView Instance = null;
        void Awake()
        {
            Instance = this;
        }

        public void ShowToast(string msg)
        {
            MessageTxt.gameObject.SetActive(true);
            MessageTxt.text = msg;
            // The sequence is built once with auto-kill off and restarted on later calls, so it
            // keeps the ToastTime it was built with.
            if (seq != null)
            {
                seq.Restart();
            }
            else
            {
                ClearTextAlpha();
                seq = DOTween.Sequence()
                    .Append(MessageTxt.DOFade(1, 0.2F))
                    .AppendInterval(ToastTime)
                    .Append(MessageTxt.DOFade(0, 0.2F))
                    .OnComplete(() =>
                    {
                        MessageTxt.gameObject.SetActive(false);
                    })
                    .SetLoops(1)
                    .SetAutoKill(false);
            }
        }

        public void ShowMsg(string msg)
        {
            MessageTxt.gameObject.SetActive(true);
            MessageTxt.text = msg;
            if (twe != null)
            {
                twe.Restart();
            }
            else
            {
                ClearTextAlpha();
                // With -1 loops and Yoyo, the alpha runs 0→1→0 once a second until the object is
                // hidden or destroyed.
                twe = MessageTxt.DOFade(1.0F, 1.0F).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
            }
        }

        public void HideMsg()
        {
            MessageTxt.gameObject.SetActive(false);
        }
        private void ClearTextAlpha()
        {
            Color c = MessageTxt.color;
            MessageTxt.color = new Color(c.r, c.g, c.b, 0);
        }

        /// <summary>
        /// Both tweens are killed here because auto-kill is off.
        /// </summary>
        void OnDestroy()
        {
            if (seq != null)
            {
                seq.Kill();
            }
            if (twe != null)
            {
                twe.Kill();
            }
        }
    }
}
