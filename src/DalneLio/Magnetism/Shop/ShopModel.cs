/*
 * Holds the decoration shop's state as a lazily created singleton: the item table from the
 * decoration config, the clothing layers, the selected item and its state, the previewed hero
 * shape and the listed item type. Views call SelectItem, ChangeShowHeroType, ChangeItemListType
 * and OnBuyOrEquipItem; each updates the state first, then invokes the matching listener so views
 * redraw from it. An item's state is worked out from PlayerModel as worn, owned or for sale.
 * OnBuyOrEquipItem moves the selected item one step, from Sell to Own by paying diamonds or from
 * Own to Wear, and saves the player each time.
 */
using System;
using System.Collections.Generic;

namespace DalneLio.Magnetism.Shop
{
    /// <summary>
    /// The decoration shop: its items, the current selection, and buying and wearing.
    /// </summary>
    public class ShopModel
    {
        public enum ShowHeroType
        {
            Cube,
            Circle
        }

        public enum ItemShopState
        {
            Sell,
            Own,
            Wear
        }

        private static ShopModel instance;

        /// <summary>
        /// Creates an empty model if InitShopModel has not run yet; its tables are then empty and
        /// HealthRecoverCost is zero.
        /// </summary>
        public static ShopModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ShopModel();
                }
                return instance;
            }
        }

        public int HealthRecoverCost { get; private set; }
        public Dictionary<int, DecorationConfigData> ItemDictionary { get; private set; }

        /// <summary>
        /// The layer of each clothing item: -1 on the back, 3 as a decoration.
        /// </summary>
        public Dictionary<int, int> ItemLayoutDictionary { get; private set; }

        public int CurrentSelectedItemId { get; private set; }
        public ItemShopState CurrentSelectedItemState { get; private set; }
        public int CurrentSelectedSkinItemId { get; set; }
        public ShowHeroType CurrentShowHeroType { get; private set; }
        public DecorationItemType CurrentItemListType { get; private set; }

        private Action buyOrEquipItemListener;
        private Action<ShowHeroType> changeShowHeroTypeListener;
        private Action<int> selectedItemListener;
        private Action<DecorationItemType> changeItemListTypeListener;

        private ShopModel()
        {
            ItemDictionary = new Dictionary<int, DecorationConfigData>();
            ItemLayoutDictionary = new Dictionary<int, int>();
        }

        /// <summary>
        /// Replaces any earlier instance outright, so listeners enrolled before this call are lost
        /// and views should enrol after it.
        /// </summary>
        public static void InitShopModel(int recoverCost)
        {
            instance = new ShopModel();
            instance.HealthRecoverCost = recoverCost;
            foreach (DecorationConfigData item in StorageDataUtil.LoadConfigs<DecorationConfigData>())
            {
                // Indexer assignment lets a later row with a repeated ID overwrite the earlier one
                // instead of throwing.
                instance.ItemDictionary[item.ID] = item;
                if (item.DecorationType == DecorationItemType.Clothing)
                {
                    instance.ItemLayoutDictionary[item.ID] = item.Layout;
                }
            }
            instance.CurrentSelectedItemId = 100;
            instance.CurrentSelectedSkinItemId = 100;
            instance.CurrentItemListType = DecorationItemType.FingerFX;
        }

        #region Listeners
        /// <summary>
        /// Multicast delegates: += appends, and -= removes the last matching registration, so a
        /// listener enrolled twice runs twice until it is removed twice.
        /// </summary>
        public void EnrolBuyOrEquipItemListener(Action listener) { buyOrEquipItemListener += listener; }
        public void RemoveBuyOrEquipItemListener(Action listener) { buyOrEquipItemListener -= listener; }
        public void EnrolChangeShowHeroTypeListener(Action<ShowHeroType> listener) { changeShowHeroTypeListener += listener; }
        public void RemoveChangeShowHeroTypeListener(Action<ShowHeroType> listener) { changeShowHeroTypeListener -= listener; }
        public void EnrolSelectedItemListener(Action<int> listener) { selectedItemListener += listener; }
        public void RemoveSelectedItemListener(Action<int> listener) { selectedItemListener -= listener; }
        public void EnrolChangeItemListTypeListener(Action<DecorationItemType> listener) { changeItemListTypeListener += listener; }
        public void RemoveChangeItemListTypeListener(Action<DecorationItemType> listener) { changeItemListTypeListener -= listener; }
        #endregion

        /// <summary>
        /// Whether the player can buy, wear or already wears the item.
        /// </summary>
        public ItemShopState GetItemState(int itemId)
        {
            PlayerModel player = PlayerModel.Instance;
            // An id equal to any of the three worn ids counts as worn, whatever the item's type.
            if (itemId == player.CurrentSkinId || itemId == player.CurrentClothingId || itemId == player.CurrentFingerFXId)
            {
                return ItemShopState.Wear;
            }
            // Original items count as owned without purchase; an id missing from ItemDictionary
            // throws KeyNotFoundException here.
            if (ItemDictionary[itemId].LootSource == ItemLootSource.Original || player.DecorationList.Contains(itemId))
            {
                return ItemShopState.Own;
            }
            return ItemShopState.Sell;
        }

        public void SelectItem(int itemId)
        {
            CurrentSelectedItemId = itemId;
            CurrentSelectedItemState = GetItemState(itemId);
            // Only skins update CurrentSelectedSkinItemId, so the last chosen skin is kept while
            // clothing or finger effects are selected.
            if (ItemDictionary[itemId].DecorationType == DecorationItemType.Skin)
            {
                CurrentSelectedSkinItemId = itemId;
            }
            if (selectedItemListener != null)
            {
                selectedItemListener(itemId);
            }
        }

        public void ChangeShowHeroType(ShowHeroType heroType)
        {
            CurrentShowHeroType = heroType;
            if (changeShowHeroTypeListener != null)
            {
                changeShowHeroTypeListener(heroType);
            }
        }

        /// <summary>
        /// Shows another type of items, with the one the player wears selected.
        /// </summary>
        public void ChangeItemListType(DecorationItemType itemType)
        {
            CurrentItemListType = itemType;
            PlayerModel player = PlayerModel.Instance;
            // Selects the worn item of the new type; any type other than Skin or Clothing falls to
            // the finger effect.
            CurrentSelectedItemId = itemType == DecorationItemType.Skin ? player.CurrentSkinId
                : itemType == DecorationItemType.Clothing ? player.CurrentClothingId : player.CurrentFingerFXId;
            CurrentSelectedItemState = GetItemState(CurrentSelectedItemId);
            if (changeItemListTypeListener != null)
            {
                changeItemListTypeListener(itemType);
            }
        }

        /// <summary>
        /// Buys the selected item with diamonds, or wears the selected item the player owns; short
        /// of the price it says so.
        /// </summary>
        public void OnBuyOrEquipItem()
        {
            if (!ItemDictionary.ContainsKey(CurrentSelectedItemId))
            {
                return;
            }
            DecorationConfigData item = ItemDictionary[CurrentSelectedItemId];
            PlayerModel player = PlayerModel.Instance;
            switch (CurrentSelectedItemState)
            {
                case ItemShopState.Sell:
                    // ObtainLimit serves as the price: with 50 diamonds and a price of 80, the
                    // window shows and nothing else changes, not even the listener.
                    if (player.MoneyNum < item.ObtainLimit)
                    {
                        DisplayUtil.ShowOKWindow("Notify_LackMoney");
                        return;
                    }
                    // Diamonds are taken and the item recorded before a single save, so both
                    // persist together; the state becomes Own, so the next call wears it.
                    player.MoneyNum -= item.ObtainLimit;
                    player.DecorationList.Add(item.ID);
                    player.SavePlayerModel();
                    TalkingDataManager.Instance.TD_DecorationPurchase(item);
                    CurrentSelectedItemState = ItemShopState.Own;
                    break;
                case ItemShopState.Own:
                    switch (item.DecorationType)
                    {
                        case DecorationItemType.Skin:
                            player.CurrentSkinId = item.ID;
                            break;
                        case DecorationItemType.Clothing:
                            player.CurrentClothingId = item.ID;
                            break;
                        case DecorationItemType.FingerFX:
                            player.CurrentFingerFXId = item.ID;
                            break;
                    }
                    // Wearing replaces only the worn id of the item's own type.
                    player.SavePlayerModel();
                    CurrentSelectedItemState = ItemShopState.Wear;
                    break;
                // Wear: the item is already worn, so nothing happens and no listener runs.
                default:
                    return;
            }
            // Reached only after a purchase or a change of worn item.
            if (buyOrEquipItemListener != null)
            {
                buyOrEquipItemListener();
            }
        }
    }
}
