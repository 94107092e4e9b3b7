using System;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// The notice windows: a translated title and content (the content formatted with its
    /// arguments), an OK and maybe a Cancel button. Either closes the window, then runs its callback.
    /// </summary>
    public class CommonWindowView : MonoBehaviour
    {
        public Text TitleText;
        public Text ContentText;

        private Action okCallback;
        private Action cancelCallback;
        private bool closing = false;

        public void InitCommonWindow(string contentKey, Action okCallback, Action cancelCallback, string titleKey, params object[] args)
        {
            this.okCallback = okCallback;
            this.cancelCallback = cancelCallback;
            if (titleKey != null)
            {
                TitleText.text = LocalizationManager.GetTermTranslation(titleKey) ?? titleKey;
            }
            string content = LocalizationManager.GetTermTranslation(contentKey) ?? contentKey;
            ContentText.text = args != null && args.Length > 0 ? string.Format(content, args) : content;
        }

        public void OnClickOK()
        {
            Close(okCallback);
        }

        public void OnClickCancel()
        {
            Close(cancelCallback);
        }

        private void Close(Action callback)
        {
            if (closing)
            {
                return;
            }
            closing = true;
            DisplayUtil.CloseWindow(gameObject, callback);
        }
    }
}
