/*
 * A shop list entry that shows its item's localized name and selects the item in ShopModel on a
 * tap. Unity's Awake and Start just call the protected BaseAwake and BaseStart, so subclasses can
 * reuse the setup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalneLio.Magnetism.Shop
{
    /// <summary>
    /// An entry of the shop's item list; a tap selects its item.
    /// </summary>
    public class ShopBaseItem : MonoBehaviour
    {
        public int ItemId;
        public Text NameText;

        private Button button;

        void Awake()
        {
            BaseAwake();
        }

        void Start()
        {
            BaseStart();
        }

        protected void BaseAwake()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(OnClickItem);
        }

        /// <summary>
        /// Runs in Start rather than Awake because ShowItems sets ItemId after Instantiate, which
        /// has already run Awake; the id must be in ItemDictionary.
        /// </summary>
        protected void BaseStart()
        {
            if (NameText != null)
            {
                NameText.text = ShopModel.Instance.ItemDictionary[ItemId].DecorationName.CurrentString;
            }
        }

        public void OnClickItem()
        {
            ShopModel.Instance.SelectItem(ItemId);
        }

        public virtual void OnDestroy()
        {
            if (button != null)
            {
                button.onClick.RemoveListener(OnClickItem);
            }
        }
    }
}
