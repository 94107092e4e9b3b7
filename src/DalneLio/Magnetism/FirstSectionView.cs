/*
 * Removes the EnterSpineAnimator component when the player's NewDaySection is above 100.
 * Destroying the component leaves its GameObject in place.
 */
using UnityEngine;
using DalneLio.Magnetism.Menu;

namespace DalneLio.Magnetism
{
    public class FirstSectionView : MonoBehaviour {

        public EnterSpineAnimator AnimationView;

        void Awake()
        {
            if (PlayerModel.Instance.NewDaySection > 100)
            {
                Destroy(AnimationView);
            }
        }

    }
}
