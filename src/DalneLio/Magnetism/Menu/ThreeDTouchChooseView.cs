/*
 * Asks the player to choose between traditional touch and 3D Touch input. The background fades to
 * the mask color half a second after Start, and locked is cleared when that fade ends. Either
 * choice passes its flag to ThreeDTouchCtr, clears the background and closes the window.
 */
using DalneLio.Magnetism;
using DalneLio.Magnetism.Battle;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DalneLio.Magnetism.Menu
{
    public class ThreeDTouchChooseView : MonoBehaviour
    {
        [SerializeField]
        private Button _traditionalButton;
        [SerializeField]
        private Button _threeDTouchButton;
        [SerializeField]
        private Image BGImage;

        private bool locked = true;
        
        private void Start()
        {
            StartCoroutine(CoChangeBG());
            _traditionalButton.onClick.AddListener(OnClickTraditional);
            _threeDTouchButton.onClick.AddListener(OnClickThreeDTouch);
        }

        private void Destroy()
        {
            _traditionalButton.onClick.RemoveAllListeners();
            _threeDTouchButton.onClick.RemoveAllListeners();
        }

        IEnumerator CoChangeBG()
        {
            yield return CoroutineUtil.WaitForRealSeconds(0.5f);
            // DOTween fades the image over 0.3 seconds, and its OnComplete callback is what
            // releases locked.
            BGImage.DOColor(DisplayUtil.MaskBgColor, 0.3f).OnComplete(() => { locked = false; });
        }

        private void OnClickTraditional()
        {
            locked = true;
            ThreeDTouchCtr.Instance.Enable3DTouch(false);
            CloseWindow();
        }

        private void OnClickThreeDTouch()
        {
            locked = true;
            ThreeDTouchCtr.Instance.Enable3DTouch(true);
            CloseWindow();
        }

        private void CloseWindow()
        {
            BGImage.color = Color.clear;
            DisplayUtil.CloseWindow(gameObject);
        }
    }
}
