using UnityEngine;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// A button that opens the window named in its field through DisplayUtil, or closes the
    /// window it is in.
    /// </summary>
    public class WindowButton : MonoBehaviour
    {
        public string WindowPath;

        /// <summary>
        /// A window that scales itself in (the decoration shop) is only put on the window canvas.
        /// </summary>
        public bool Animated = true;

        public void OnClickOpenWindow()
        {
            if (WindowPath == DisplayUtil.DeveloperWindow)
            {
                DisplayUtil.ShowDeveloperWindow();
            }
            else if (Animated)
            {
                DisplayUtil.OpenWindow(Resources.Load<GameObject>(WindowPath));
            }
            else
            {
                GameTotalManager.Instance.AddWindow(Resources.Load<GameObject>(WindowPath));
            }
        }

        public void OnClickCloseWindow()
        {
            Transform window = transform;
            while (window.parent != null && window.parent.parent != null)
            {
                window = window.parent;
            }
            DisplayUtil.CloseWindow(window.gameObject);
        }
    }
}
