/*
 * Shows one skin entry in the shop list: a red hero body with the item's skin sprite drawn over
 * it, plus eyes that keep playing random idle animations. Shared item behaviour, including ItemId,
 * comes from ShopBaseItem through BaseAwake, BaseStart and base.OnDestroy. The preview is redrawn
 * whenever ShopModel reports a change of hero type.
 */
using DalneLio.Magnetism;
using DalneLio.Magnetism.Battle;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Spine;

namespace DalneLio.Magnetism.Shop
{
    public class ShopSkinItem : ShopBaseItem
    {
        public ShopDisplayItemList DisplayItemList;//显示物的分配
        public SpriteRenderer Hero;//主角
        public SpriteRenderer Item;//物品
        public SkeletonAnimation Eye;//眼睛动画
        public string[] NormalAnimationNames;
        private bool hasDied;
        public  void Awake()
        {
            BaseAwake();

        }


        public  void Start()
        {
            BaseStart();
            // The current hero type is drawn first, and later changes arrive through the listener.
            ChangeShowHeroType(ShopModel.Instance.CurrentShowHeroType);
            ShopModel.Instance.EnrolChangeShowHeroTypeListener(ChangeShowHeroType);
            Eye.state.Complete += OnAnimationComplete;

            if (!hasDied)
            {
                Eye.state.SetAnimation(0, NormalAnimationNames[Random.Range(0, NormalAnimationNames.Length)], false);
            }

        }

        private void OnAnimationComplete(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            if (!hasDied)
            {
                // A new random non-looping idle animation is started after each completion until
                // hasDied is set.
                Eye.state.SetAnimation(0, NormalAnimationNames[Random.Range(0, NormalAnimationNames.Length)], false);
            }
        }

        private void ChangeShowHeroType(ShopModel.ShowHeroType heroType)
        {
            switch (ShopModel.Instance.CurrentShowHeroType)
            {
                case ShopModel.ShowHeroType.Cube:
                    // Cube maps to RedCube and Circle to RedCircle.
                    Hero.sprite = DisplayItemList.GetHeroSprite(SectionHeroType.RedCube);
                    Eye.skeletonDataAsset = DisplayItemList.GetHeroEyeSprite(SectionHeroType.RedCube);
                    break;
                case ShopModel.ShowHeroType.Circle:
                    Hero.sprite = DisplayItemList.GetHeroSprite(SectionHeroType.RedCircle);
                    Eye.skeletonDataAsset = DisplayItemList.GetHeroEyeSprite(SectionHeroType.RedCircle);
                    break;
            }
            // The skin sprite depends on both this entry's ItemId and the hero type.
            Item.sprite = DisplayItemList.GetSkinSprite(ItemId, heroType);
            Eye.state.Complete -= OnAnimationComplete;
            Eye.Reset();
            Eye.state.Complete += OnAnimationComplete;
            Eye.state.SetAnimation(0, NormalAnimationNames[Random.Range(0, NormalAnimationNames.Length)], false);
            // A null sprite from the display list hides the overlay, leaving only the body and
            // eyes.
            if (Item.sprite == null)
            {
                Item.gameObject.SetActive(false);
            }
            else
            {
                Item.gameObject.SetActive(true);
            }
     
        }


        /// <summary>
        /// The listener and eye handler are removed before base.OnDestroy runs.
        /// </summary>
        public override void OnDestroy()
        {
            ShopModel.Instance.RemoveChangeShowHeroTypeListener(ChangeShowHeroType);
            Eye.state.Complete -= OnAnimationComplete;

            base.OnDestroy();
        }
    }
}
