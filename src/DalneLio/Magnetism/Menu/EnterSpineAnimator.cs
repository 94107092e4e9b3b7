using UnityEngine;

namespace DalneLio.Magnetism.Menu
{
    /// <summary>
    /// Points the new player at a section with a looping Spine animation.
    /// </summary>
    public class EnterSpineAnimator : MonoBehaviour
    {
        public SkeletonAnimation Skeleton;
        public string AnimationName = "enter";

        void Start()
        {
            Skeleton.state.SetAnimation(0, AnimationName, true);
        }
    }
}
