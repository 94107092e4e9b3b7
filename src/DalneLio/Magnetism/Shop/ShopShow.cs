/*
 * Previews the player's hero in the shop with the selected skin, clothing layer and finger effect,
 * and keeps the eye skeleton playing random idle animations. It subscribes to four ShopModel
 * notifications in Start and removes them in OnDestroy. Selection events go to SelectedItem, which
 * swaps the matching preview part. Hero-type changes swap the body sprite and eye asset and
 * restart the eyes. The hasDied flag is shared by the idle loop and PlayDie, and once it is set
 * the idle animations stop chaining.
 */
using UnityEngine;
using Spine;
using UnityEngine.UI;
using DalneLio.Magnetism;
using DalneLio.Magnetism.Battle;


namespace DalneLio.Magnetism.Shop
{
    public class ShopShow : MonoBehaviour
    {
        public SkeletonAnimation Back; //衣服背饰
        public SpriteRenderer Hero;//主角
        public SkeletonAnimation Eye;//眼睛
        public SpriteRenderer Skin; //皮肤
        public SkeletonAnimation Dec;//衣服装饰
        public Text ItemName;//装备名称表示
        public ShopDisplayItemList DisplayItemList;
        public GameObject buyButton;//购买或装备按钮
        public string[] NormalAnimationNames;
        public ShopItemType pageBtn;
        private Transform _fingerEffectRoot;//手指特效的根节点

        private bool hasDied;

        
        public void Awake()
        {
            // The Hero sprite must be found first, because the skin, back, eye and decoration
            // parts are all looked up under its transform.
            Hero = transform.FindChild("ClothAndTail/Hero").GetComponent<SpriteRenderer>();
            Skin = Hero.transform.Find("Skin").GetComponent<SpriteRenderer>();
            Back = Hero.transform.Find("Back").GetComponent<SkeletonAnimation>();
            Eye = Hero.transform.Find("Eye").GetComponent<SkeletonAnimation>();
            Dec = Hero.transform.Find("Dec").GetComponent<SkeletonAnimation>();

            _fingerEffectRoot = transform.FindChild("FingerEffect");
           
        }

        void Start()
        {
            ShopModel.Instance.EnrolBuyOrEquipItemListener(BuyOrEquipItem);
            ShopModel.Instance.EnrolChangeShowHeroTypeListener(ChangeShowHeroType);
            ShopModel.Instance.EnrolSelectedItemListener(SelectedItem);
            ShopModel.Instance.EnrolChangeItemListTypeListener(ChangeItemListType);
            // The worn clothing, skin and finger-effect ids are applied in turn, so the preview
            // starts out showing what the player currently wears.
            SelectedItem(PlayerModel.Instance.CurrentClothingId);
            SelectedItem(PlayerModel.Instance.CurrentSkinId);
            SelectedItem(PlayerModel.Instance.CurrentFingerFXId);
            // Sets the hero and eye assets for the current hero type, subscribes the completion
            // handler once and starts an idle eye animation.
            ChangeShowHeroType(ShopModel.Instance.CurrentShowHeroType);
            // ChangeShowHeroType has just attached the handler. Removing it before adding it again
            // leaves exactly one subscription.
            Eye.state.Complete -= OnAnimationComplete;
            Eye.state.Complete += OnAnimationComplete;

            if (!hasDied)
            {
                // This replaces the animation ChangeShowHeroType started on track 0. Random.Range
                // with int bounds excludes the upper bound, so with 3 names the index is 0, 1 or
                // 2, and the array needs at least one entry.
                Eye.state.SetAnimation(0, NormalAnimationNames[Random.Range(0, NormalAnimationNames.Length)], false);
            }

            pageBtn.PitchOnType(3);
            

        }
        /// <summary>
        /// 切换装饰品列表类型时的处理
        /// </summary>
        /// <param name="itemType"></param>
        private void ChangeItemListType(DecorationItemType itemType)
        {
            // The new list type itself is not used. Only the item name and the button state are
            // refreshed.
            BuyOrEquipItem();
        }
        /// <summary>
        /// 通知用的
        /// </summary>
        private void BuyOrEquipItem()
        {
            // The name comes from CurrentSelectedItemId, not from an id passed in. So when
            // SelectedItem calls this method, the label ends on the current selection's name.
            ItemName.text = ShopModel.Instance.ItemDictionary[ShopModel.Instance.CurrentSelectedItemId].DecorationName.CurrentString;
            // Sell shows the button with the buy term, Own shows it with the equip term, and Wear
            // hides it. Any other state leaves the button untouched.
            switch (ShopModel.Instance.CurrentSelectedItemState)
            {
		        case ShopModel.ItemShopState.Sell:
                    buyButton.SetActive(true);
                    buyButton.transform.Find("Text").GetComponent<I2.Loc.Localize>().SetTerm("Shop/Buy");
			        break;
		        case ShopModel.ItemShopState.Own:
                    buyButton.SetActive(true);
                    buyButton.transform.Find("Text").GetComponent<I2.Loc.Localize>().SetTerm("Shop/Equip");
			        break;
		        case ShopModel.ItemShopState.Wear:
                    buyButton.SetActive(false);
                    buyButton.transform.Find("Text").GetComponent<Text>().text = string.Empty;
			        break;
            }

        }
        /// <summary>
        /// 选择中的ID 显示物的分配处理
        /// </summary>
        /// <param name="itemId"></param>
        private void SelectedItem(int itemId)
        {
            // 表示商品的名字
            ItemName.text = ShopModel.Instance.ItemDictionary[itemId].DecorationName.CurrentString;
            // The button state is refreshed before the preview part is swapped below.
            BuyOrEquipItem();
            switch (ShopModel.Instance.ItemDictionary[itemId].DecorationType)
            {
                case DecorationItemType.Skin:
                    // An Original skin still gets its sprite assigned but the overlay is hidden,
                    // so only the bare Hero sprite shows.
                    if (ShopModel.Instance.ItemDictionary[itemId].LootSource == ItemLootSource.Original)
                    {
                        Skin.sprite = DisplayItemList.GetSkinSprite(itemId,ShopModel.Instance.CurrentShowHeroType);
                        Skin.gameObject.SetActive(false);
                    }
                    else
                    {
                        Skin.gameObject.SetActive(true);
                        Skin.sprite = DisplayItemList.GetSkinSprite(itemId, ShopModel.Instance.CurrentShowHeroType);
                    }
                    break;
                case DecorationItemType.Clothing:
                    // An Original clothing item hides both layers. Otherwise the item's layout
                    // value picks the layer.
                    if (ShopModel.Instance.ItemDictionary[itemId].LootSource == ItemLootSource.Original)
                    {
                        Back.gameObject.SetActive(false);
                        Dec.gameObject.SetActive(false);
                    }
                    else
                    {
                        // A layout of -1 loads the asset into Back and 3 loads it into Dec, hiding
                        // the other layer. Any other value changes neither layer.
                        switch (ShopModel.Instance.ItemLayoutDictionary[itemId])
                        {
                            case -1:
                                Back.skeletonDataAsset = DisplayItemList.GetClothingSprite(itemId);
                                // Reset is called after swapping skeletonDataAsset so the skeleton
                                // is rebuilt from the new data.
                                Back.Reset();
                                Back.gameObject.SetActive(true);
                                Dec.gameObject.SetActive(false);
                                break;
                            case 3:
                                Dec.skeletonDataAsset = DisplayItemList.GetClothingSprite(itemId);
                                Dec.Reset();
                                Dec.gameObject.SetActive(true);
                                Back.gameObject.SetActive(false);
                                break;
                        }
                    }
                    break;
                case DecorationItemType.FingerFX:
                    //先Hide
                    for (int i = 0; i < _fingerEffectRoot.childCount; i++)
                    {
                        GameObject child = _fingerEffectRoot.GetChild(i).gameObject;
                        if (child.name.Equals("ImageFinger"))
                        {
                            continue;
                        }
                        if (child.activeSelf)
                        {
                            child.SetActive(false);
                        }
                    }
                    //然后找有没有先.显示
                    Transform tsf = _fingerEffectRoot.FindChild(itemId.ToString());
                    GameObject fingerFxGo;
                    //有就用。无就加
                    if (tsf != null)
                    {
                        fingerFxGo = tsf.gameObject;
                        fingerFxGo.SetActive(true);
                    }
                    else
                    {
                        GameObject go = DisplayItemList.GetFingerPref(itemId);
                        fingerFxGo = Instantiate(go);
                        // The FingerFX component is removed from the copy, leaving only the
                        // prefab's visuals in the preview.
                        Destroy(fingerFxGo.GetComponent<FingerFX>());
                        // Naming the copy by id lets the lookup above find it on the next
                        // selection.
                        fingerFxGo.name = itemId.ToString();
                        fingerFxGo.transform.SetParent(_fingerEffectRoot);
                        fingerFxGo.transform.localPosition = Vector3.zero;

                    }
                    break;
            }
        }

        /// <summary>
        /// 改变一次要表示的英雄的切换时的处理
        /// </summary>
        /// <param name="heroType"></param>
        private void ChangeShowHeroType(ShopModel.ShowHeroType heroType)
        {
            // The selected skin item is redrawn for the new hero type before the body and eyes are
            // swapped.
            Skin.sprite = DisplayItemList.GetSkinSprite(ShopModel.Instance.CurrentSelectedSkinItemId, heroType);
            // Circle maps to BlueCircle assets and Cube to BlueCube. Any other value keeps the
            // current body and eye asset.
            switch (ShopModel.Instance.CurrentShowHeroType)
            {
                case ShopModel.ShowHeroType.Circle:
                    Hero.sprite = DisplayItemList.GetHeroSprite(SectionHeroType.BlueCircle);
                    Eye.skeletonDataAsset = DisplayItemList.GetHeroEyeSprite(SectionHeroType.BlueCircle);
                    break;
                case ShopModel.ShowHeroType.Cube:
                    Hero.sprite = DisplayItemList.GetHeroSprite(SectionHeroType.BlueCube);
                    Eye.skeletonDataAsset = DisplayItemList.GetHeroEyeSprite(SectionHeroType.BlueCube);
                    break;
            }
            // The handler is detached before Reset and attached afterwards, so it ends up once on
            // the state used after the eye asset is rebuilt.
            Eye.state.Complete -= OnAnimationComplete;
            Eye.Reset();
            Eye.state.Complete += OnAnimationComplete;
            Eye.state.SetAnimation(0, NormalAnimationNames[Random.Range(0, NormalAnimationNames.Length)], false);
        }
        /// <summary>
        /// 动画播放完成时，如果没有死亡，继续随机播放普通动画
        /// </summary>
        /// <param name="state"></param>
        /// <param name="trackIndex"></param>
        /// <param name="loopCount"></param>
        private void OnAnimationComplete(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            // Each idle animation is non-looping. Starting a fresh random one on completion keeps
            // the eyes moving until PlayDie sets hasDied.
            if (!hasDied)
            {
                Eye.state.SetAnimation(0, NormalAnimationNames[Random.Range(0, NormalAnimationNames.Length)], false);
            }
        }
        /// <summary>
        /// 死亡状态的获取，运行
        /// </summary>
        public void PlayDie()
        {
            // The flag is set before "dead" starts, so that animation's completion does not
            // restart an idle one. Nothing in this class sets it back to false.
            hasDied = true;
            Eye.state.SetAnimation(0, "dead", false);
        }
        /// <summary>
        /// 物体销毁时的处理
        /// </summary>
        private void OnDestroy()
        {
            // These calls mirror the four registrations made in Start.
            ShopModel.Instance.RemoveBuyOrEquipItemListener(BuyOrEquipItem);
            ShopModel.Instance.RemoveChangeShowHeroTypeListener(ChangeShowHeroType);
            ShopModel.Instance.RemoveSelectedItemListener(SelectedItem);
            ShopModel.Instance.RemoveChangeItemListTypeListener(ChangeItemListType);
            Eye.state.Complete -= OnAnimationComplete;
        }
    }
}
