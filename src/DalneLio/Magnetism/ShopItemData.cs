/*
 * Holds one shop item style: its id plus a cube sprite and a circle sprite, all set by the
 * constructor.
 */
using UnityEngine;

namespace DalneLio.Magnetism {
	public class ShopItemData {
		//商店每种样式物品的class
		public int ItemId;
		public Sprite CubeSprite;
		public Sprite CircleSprite;
		public ShopItemData(int ItemId, Sprite CubeSprite, Sprite CircleSprite){
			this.ItemId = ItemId;
			this.CubeSprite = CubeSprite;
			this.CircleSprite = CircleSprite;
		}
	}
}
