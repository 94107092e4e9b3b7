/*
 * Small helpers on GameObject and Transform.
 */
using UnityEngine;

namespace DalneLio.Magnetism
{
    public static class Extensions
    {
        /// <summary>
        /// Destroys every child of the object.
        /// </summary>
        public static void RemoveAllChildren(this GameObject go)
        {
            // Children are walked from the last index down; the objects go at the end of the
            // frame.
            for (int i = go.transform.childCount - 1; i >= 0; i--)
            {
                Object.Destroy(go.transform.GetChild(i).gameObject);
            }
        }

        public static RectTransform rectTransform(this Transform transform)
        {
            // Gives null when the transform is not a RectTransform.
            return transform as RectTransform;
        }
    }
}
