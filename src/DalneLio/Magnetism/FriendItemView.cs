/*
 * Displays one pooled friend entry: a name label whose font depends on the language, a profile
 * photo fetched through the Facebook Graph API, and a position nudged per section. InitItem binds
 * the friend only on its first call. Every call updates the section, shows the item by restoring
 * unit scale and reapplies the section offset. Recycle hides the item at zero scale and returns it
 * to the shared container for reuse. Awake must run before InitItem because InitItem writes to the
 * Text that Awake caches.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;

namespace DalneLio.Magnetism {
	public class FriendItemView : MonoBehaviour {

		public PlayerFriendsMgr.FriendPlayer player;
		public Image photo;
		public Font cnSimplefied;
		public Font cnTraditional;

		public Font korea;

		public Font japanese;

		public Font english;

		private Text name;
		private int sectionId;
		private Canvas canvas;
		private bool isInited = false;
		private Vector3 originPos;

		/// <summary>
		/// Shared by every instance and built lazily by the first FixPos call; keys are section ids
		/// and values are local-position offsets.
		/// </summary>
		private static Dictionary<int, Vector3> fixedOffset = null;
		public void InitItem (PlayerFriendsMgr.FriendPlayer player, int sectionId) {
			if(!isInited) {
				this.player = player;
				name.text = player.Name;
				originPos = transform.rectTransform().anchoredPosition;
				SetPhoto();
				isInited = true;
			}

			this.sectionId = sectionId;
			transform.localScale = Vector3.one;
			FixPos();
		}

		public void Recycle() {
			transform.localScale = Vector3.zero;
			// Passing false keeps the local position, rotation and scale rather than world ones,
			// so the item stays at zero scale under the container.
			transform.SetParent(PlayerFriendsMgr.Instance.itemContainer, false);
		}

		void Awake() {
			name = GetComponentInChildren<Text>();
			canvas = GetComponent<Canvas>();
		}


		void Start() {
			switch (LocalizationManager.CurrentLanguageCode) {
				case "zh-CN": name.font = cnSimplefied;
					break;
				case "ko": name.font = korea;
					break;
				case "ja": name.font = japanese;
					break;
				case "zh-TW": name.font = cnTraditional;
					break;
				case "en": name.font = english;
					break;
				default:
					name.font = english;
					break;
			}
		}

		void FixPos() {


			// Resetting to the position captured on first init keeps offsets from piling up when a
			// recycled item is reused for another section.
			transform.rectTransform().anchoredPosition = originPos;
			canvas.overrideSorting = true;
			if (fixedOffset == null)
			{
				fixedOffset = new Dictionary<int, Vector3>();
				fixedOffset.Add(100, new Vector3(-60f, -60f, 0));

				fixedOffset.Add(104, new Vector3(20f, -57f, 0));

				fixedOffset.Add(107, new Vector3(-115f, 20, 0));

				fixedOffset.Add(113, new Vector3(-8f, 28, 0));

				fixedOffset.Add(114, new Vector3(-50f, 50, 0));

				fixedOffset.Add(205, new Vector3(10f, -25f, 0));

				fixedOffset.Add(207, new Vector3(20f, -30, 0));

				fixedOffset.Add(303, new Vector3(24f, -38, 0));

				fixedOffset.Add(305, new Vector3(-130f, 0, 0));

				fixedOffset.Add(309, new Vector3(20f, -87f, 0));
				fixedOffset.Add(310, new Vector3(-87f, -126, 0));
				fixedOffset.Add(311, new Vector3(24f, -82, 0));

				fixedOffset.Add(400, new Vector3(20f, -38, 0));
				fixedOffset.Add(407, new Vector3(25f, -50, 0));
				fixedOffset.Add(411, new Vector3(-130f, 12, 0));

				fixedOffset.Add(504, new Vector3(25f, -50, 0));
				fixedOffset.Add(509, new Vector3(20f, -30f, 0));
				fixedOffset.Add(510, new Vector3(26f, -55f, 0));
				fixedOffset.Add(514, new Vector3(-150f, -80f, 0));

				fixedOffset.Add(600, new Vector3(-57f, 56f, 0));
				fixedOffset.Add(605, new Vector3(23f, -60f, 0));
				fixedOffset.Add(606, new Vector3(18f, -50f, 0));
				fixedOffset.Add(607, new Vector3(-103f, 33, 0));
				fixedOffset.Add(611, new Vector3(20f, -38, 0));
				fixedOffset.Add(612, new Vector3(-67, 53f, 0));

				fixedOffset.Add(702, new Vector3(18f, -75f, 0));

				fixedOffset.Add(801, new Vector3(-146f, -56, 0));
				fixedOffset.Add(806, new Vector3(-142f, -32, 0));
				fixedOffset.Add(807, new Vector3(-144f, -38f, 0));


				fixedOffset.Add(805, new Vector3(18f, -38f, 0));
			}

			Vector3 pos;
			// Sections missing from the table keep the original position; for example, section 100
			// adds (-60, -60, 0) to the local position.
			if (fixedOffset.TryGetValue(sectionId, out pos))
			{
				transform.localPosition = transform.localPosition + pos;
			}
		}

		void SetPhoto() {

			if (!FB.IsLoggedIn) return;
			FB.API( string.Format("/{0}/picture",player.ID), HttpMethod.GET, ProfilePhotoCallback );
		}

		void ProfilePhotoCallback (IGraphResult result) {
			// The sprite and white color are set only on success with a texture; the result goes
			// to FaceBookManager.HandleResult either way.
			if( string.IsNullOrEmpty( result.Error ) && result.Texture != null ) {
				Texture2D texture = result.Texture;
				Rect rect = new Rect( 0.0f, 0.0f, texture.width, texture.height );
				Sprite sprite = Sprite.Create( texture, rect, new Vector2( 0.5f, 0.5f ) );
				player.Photo = sprite;
				photo.sprite = sprite;
				photo.color = Color.white;
			}
			FaceBookManager.Instance.HandleResult(result);
		}
	}

}
