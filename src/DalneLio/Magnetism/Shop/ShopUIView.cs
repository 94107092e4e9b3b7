/*
 * Drives the shop window's lifetime. Start fades the backdrop in and scales the panel up over 0.5
 * s, then starts the shop music. Closing runs the reverse tweens and destroys the window once they
 * end. Destruction stops the music, saves the player model and turns off EasyTouch UI
 * compatibility, which Awake turned on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using  UnityEngine.UI;
using  DalneLio.Magnetism.Shop;
using DG.Tweening;
//-------------------------------------------------------------------------
namespace DalneLio.Magnetism.Shop
{
    public class ShopUIView : MonoBehaviour
    {
        public  Image Backdrop;//隔断遮罩
        public RectTransform Shop;
        /// <summary>
        /// 是否正在销毁
        /// </summary>
        private bool IsDestroy;

        /// <summary>
        /// 删除
        /// </summary>
        public void OnOutButtonCilck()
        {
            // The backdrop is set to the full mask colour first, so the fade to clear always
            // starts from a known colour.
            Backdrop.color = DisplayUtil.MaskBgColor;
            IsDestroy = true;
            Backdrop.DOColor(Color.clear, 0.5f).SetAutoKill();
            Shop.DOScale(0, 0.5f).SetAutoKill();
            StartCoroutine(CoDestroyWindow());
        }
        /// <summary>
        /// 延时销毁
        /// </summary>
        /// <returns></returns>
        IEnumerator CoDestroyWindow()
        {
            // The wait is one frame longer than the 0.5 s tweens, so they finish before the object
            // goes. At 60 fps that is about 0.517 s.
            yield return new WaitForSeconds(0.5f + Time.deltaTime);
            Destroy(gameObject);
        }
        /// <summary>
        /// 执行购买或是装备道具的处理
        /// </summary>
        public void OnBuyOrEquipItem()
        {
            ShopModel.Instance.OnBuyOrEquipItem();
        }
      

        public void Awake()
        {
            PlayerModel.Instance.UpdateStarNum();
            // The preview starts from the worn skin each time the shop opens.
            ShopModel.Instance.CurrentSelectedSkinItemId = PlayerModel.Instance.CurrentSkinId;
            // This is switched on while the shop exists and switched off in OnDestroy.
            EasyTouch.SetUICompatibily(true);         
        }
        /// <summary>
        /// 开始时的显示动画和商店音乐
        /// </summary>
        public void Start()
        {
            Backdrop.color = Color.clear;
            Backdrop.DOColor(DisplayUtil.MaskBgColor, 0.5f).SetAutoKill();
            Shop.DOScale(1, 0.5f).SetAutoKill();
            
             AudioManager.Instance.PlayShopMusic();
        
        }
        /// <summary>
        /// 监听被销毁时的处理
        /// </summary>
        public void OnDestroy()
        {
            // The music is only stopped if an AudioManager instance still exists at this point.
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.StopShopMusic();
            }
            // The player model is saved every time the shop window is destroyed.
            PlayerModel.Instance.SavePlayerModel();
            EasyTouch.SetUICompatibily(false);
        }
    }
}
//--------------------------------------------------------------------------
