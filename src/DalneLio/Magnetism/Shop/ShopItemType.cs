using UnityEngine;
using UnityEngine.UI;

namespace DalneLio.Magnetism.Shop
{
    /// <summary>
    /// The type tabs of the shop's list.
    /// </summary>
    public class ShopItemType : MonoBehaviour
    {
        public Button[] TypeButtons;

        /// <summary>
        /// Picks a tab by its DecorationItemType number and shows that type's items.
        /// </summary>
        public void PitchOnType(int type)
        {
            for (int i = 0; i < TypeButtons.Length; i++)
            {
                TypeButtons[i].interactable = i + 1 != type;
            }
            ShopModel.Instance.ChangeItemListType((DecorationItemType)type);
        }

        public void OnClickCubeHero()
        {
            ShopModel.Instance.ChangeShowHeroType(ShopModel.ShowHeroType.Cube);
        }

        public void OnClickCircleHero()
        {
            ShopModel.Instance.ChangeShowHeroType(ShopModel.ShowHeroType.Circle);
        }
    }
}
