/*
 * Shows how many app invites have succeeded, read from ES2 with 0 when nothing is saved, and has a
 * button that calls FaceBookManager.RequestFilterAppNoneUsers. The close button is ignored until
 * the background mask has faded in, which takes half a second of real time plus a 0.3 second tween
 * after Start. Closing locks the window again, so it closes only once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using DG.Tweening;

namespace DalneLio.Magnetism.Menu
{
    /// <summary>
    /// Apprequest邀请界面
    /// </summary>
    public class AppRequestView : MonoBehaviour
    {

        [SerializeField]
        private Text _requestNumText;
        [SerializeField]
        private Button _requestButton;

        [SerializeField]
        private Image BGImage;

        [SerializeField]
        private Button _closeButton;

        //UI锁
        private bool locked = true;


        void Start()
        {
            StartCoroutine(CoChangeBG());
            InitView();
            _closeButton.onClick.AddListener(OnClickClose);
            _requestButton.onClick.AddListener(OnClickAppRequest);
        }

        void Destroy()
        {
            _closeButton.onClick.RemoveAllListeners();
            _requestButton.onClick.RemoveAllListeners();

        }

        IEnumerator CoChangeBG()
        {
            yield return CoroutineUtil.WaitForRealSeconds(0.5f);
            BGImage.DOColor(DisplayUtil.MaskBgColor, 0.3f).OnComplete(() => { locked = false; });
        }

        void InitView()
        {
            int requestNum = 0;
            if (ES2.Exists(FaceBookManager.REQUSET_SUCCESS_NUM_KEY))
            {
                requestNum = ES2.Load<int>(FaceBookManager.REQUSET_SUCCESS_NUM_KEY);
            }
            _requestNumText.text = requestNum.ToString();
        }

        void OnClickAppRequest()
        {
            FaceBookManager.Instance.RequestFilterAppNoneUsers();
        }

        /// <summary>
        /// Setting the mask to clear at once removes the faded-in backdrop before
        /// DisplayUtil.CloseWindow runs.
        /// </summary>
        void OnClickClose()
        {
            if (!locked)
            {
                locked = true;
                BGImage.color = Color.clear;
                DisplayUtil.CloseWindow(gameObject);
            }
        }
    }

}
