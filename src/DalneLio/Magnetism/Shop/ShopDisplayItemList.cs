/*
 * Builds the shop's item list and serves the art the shop shows. On Start, and whenever ShopModel
 * changes the list type, it destroys the list's children and instantiates one entry per item of
 * that type from ItemDictionary. Skins use the skin prefab, and their entries get a reference back
 * to this list. The getters load art from Resources by paths built from item ids and hero types;
 * skin sprites are cached per item, and the rest load on each call.
 */
using System.Collections.Generic;
using DalneLio.Magnetism.Battle;
using UnityEngine;

namespace DalneLio.Magnetism.Shop
{
    /// <summary>
    /// The shop's list of items of the current type, and the art of every item and hero.
    /// </summary>
    public class ShopDisplayItemList : MonoBehaviour
    {
        private const string SkinSpritePath = "Shop/Skin/{0}_{1}";
        private const string ClothingPath = "Shop/Clothing/{0}";
        private const string FingerPath = "Shop/FingerFX";
        private const string HeroPath = "Hero/{0}";
        private const string HeroEyePath = "Hero/{0}_Eye";

        public Transform ListRoot;
        public GameObject ItemPref;
        public GameObject SkinItemPref;

        /// <summary>
        /// Cache of loaded skin sprites by item id, filled on first request and kept for the list's
        /// lifetime.
        /// </summary>
        private readonly Dictionary<int, ShopItemData> itemData = new Dictionary<int, ShopItemData>();

        void Start()
        {
            ShopModel.Instance.EnrolChangeItemListTypeListener(ShowItems);
            ShowItems(ShopModel.Instance.CurrentItemListType);
        }

        void OnDestroy()
        {
            ShopModel.Instance.RemoveChangeItemListTypeListener(ShowItems);
        }

        private void ShowItems(DecorationItemType itemType)
        {
            // Clearing first keeps entries from piling up across type changes.
            ListRoot.gameObject.RemoveAllChildren();
            foreach (DecorationConfigData item in ShopModel.Instance.ItemDictionary.Values)
            {
                if (item.DecorationType != itemType)
                {
                    continue;
                }
                GameObject entry = Instantiate(itemType == DecorationItemType.Skin ? SkinItemPref : ItemPref, ListRoot);
                entry.name = item.ID.ToString();
                entry.GetComponent<ShopBaseItem>().ItemId = item.ID;
                // Entries whose prefab has no ShopSkinItem skip this step.
                ShopSkinItem skinItem = entry.GetComponent<ShopSkinItem>();
                if (skinItem != null)
                {
                    skinItem.DisplayItemList = this;
                }
            }
        }

        private ShopItemData GetItemData(int itemId)
        {
            ShopItemData data;
            if (!itemData.TryGetValue(itemId, out data))
            {
                // Loads both shapes at once; for example, item 101 reads Shop/Skin/101_Cube and
                // Shop/Skin/101_Circle. A sprite that is not found is cached as null.
                data = new ShopItemData(itemId,
                    Resources.Load<Sprite>(string.Format(SkinSpritePath, itemId, ShopModel.ShowHeroType.Cube)),
                    Resources.Load<Sprite>(string.Format(SkinSpritePath, itemId, ShopModel.ShowHeroType.Circle)));
                itemData[itemId] = data;
            }
            return data;
        }

        public Sprite GetSkinSprite(int itemId, ShopModel.ShowHeroType heroType)
        {
            ShopItemData data = GetItemData(itemId);
            // Circle gives the circle sprite; any other hero type gives the cube one.
            return heroType == ShopModel.ShowHeroType.Circle ? data.CircleSprite : data.CubeSprite;
        }

        public SkeletonDataAsset GetClothingSprite(int itemId)
        {
            return Resources.Load<SkeletonDataAsset>(string.Format(ClothingPath, itemId));
        }

        public GameObject GetFingerPref(int itemId)
        {
            return Resources.Load<GameObject>(FingerPath);
        }

        public Sprite GetHeroSprite(SectionHeroType heroType)
        {
            return Resources.Load<Sprite>(string.Format(HeroPath, heroType));
        }

        public SkeletonDataAsset GetHeroEyeSprite(SectionHeroType heroType)
        {
            return Resources.Load<SkeletonDataAsset>(string.Format(HeroEyePath, heroType));
        }
    }
}
