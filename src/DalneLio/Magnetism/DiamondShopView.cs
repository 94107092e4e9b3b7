/*
 * Runs a shop window whose close button starts disabled. Awake caches the Image and Button on this
 * object and shifts unit labels for Chinese. Start fades in the background mask after half a
 * second of real time, then MakeWindowCanClose wires the close button and enables it only if
 * loading is ready. In the battle scene the window also switches to the pause time scale, which
 * CloseWindow sets back to 1 once the parent window has closed. In the menu scene a random box
 * shakes every three seconds until destroy.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism
{
    public class DiamondShopView : MonoBehaviour
    {
        public Transform[] unitTrS;
        [SerializeField]
        private SkeletonAnimation[] _boxSas;

        private Image bgMaskImage;
        private Button closeButton;
        private bool canCloseWindow = false;

        /// <summary>
        /// 这个偏移量是为了补偿各种汉语的底图的,由于其他语言并没有单位,所以要隐形补偿一下,让他们的显示效果正常
        /// </summary>
        public float unityFixedOffset = 9f;

        private void Awake()
        {
            bgMaskImage = GetComponent<Image>();
            closeButton = GetComponent<Button>();
            closeButton.interactable = false;
            // Only zh-CN and zh-TW shift the units; with the default offset of 9, each non-null
            // unit moves 9 units left in local space.
            if (I2.Loc.LocalizationManager.CurrentLanguageCode == "zh-CN" ||  I2.Loc.LocalizationManager.CurrentLanguageCode == "zh-TW" )
            {
                Debug.Log("fixed");
                FixedChineseUnitPos();
            }
        }
        IEnumerator Start()
        {
            yield return CoroutineUtil.WaitForRealSeconds(0.5f);
            bgMaskImage.DOColor(DisplayUtil.MaskBgColor, 0.3f);
            Invoke("MakeWindowCanClose", 0.3f);
           
            if (GameSceneManager.Instance.CurrentScene == GameScene.Menu) InvokeRepeating("IvPlayShakeAnim", 0,3f);
        }

        void OnDestroy()
        {
            CancelInvoke("IvPlayShakeAnim");
        }

        void MakeWindowCanClose()
        {
            closeButton.onClick.AddListener(CloseWindow);
            if (LoadingWait.Instance.loadingState == LoadingWait.LOADING_STATE.READY)
            {
                closeButton.interactable = true;
            }
            if (GameSceneManager.Instance.CurrentScene == GameScene.Battle)
            {
                Time.timeScale = Tags.PauseTimeScale;
                LoadingWait.Instance.ResetTimescale();
            }
        }

        public void CloseWindow()
        {
            closeButton.interactable = false;
            bgMaskImage.color = new Color(0,0,0,0);
            DisplayUtil.CloseWindow(transform.parent.gameObject, () =>
            {
                Time.timeScale = 1;
            });
        }
        /// <summary>
        /// 为了适配有单位的汉语语言服
        /// </summary>
        void FixedChineseUnitPos()
        {
            for (int i = 0; i < unitTrS.Length; i++)
            {
                if (unitTrS[i] == null)
                {
                    continue;
                }
                unitTrS[i].transform.localPosition += Vector3.left * unityFixedOffset;
            }
        }


        void IvPlayShakeAnim()
        {
            // Random.Range with int arguments excludes the upper bound, so any index from 0 to
            // Length - 1 can be picked.
            var pickedIndex = UnityEngine.Random.Range(0, _boxSas.Length);
            _boxSas[pickedIndex].state.SetAnimation(0, "shake", false);
        }
    }
}
