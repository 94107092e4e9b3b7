// Stand-in for I2 Localization (I2.Loc): the current language, its change event, and the
// translation of terms. The game's terms live in src/Resources/I2Languages.json, one entry a term
// with its text in each language code; a term with no text shows its key.
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public delegate void OnLocalizeCallback();

    public static class LocalizationManager
    {
        static string currentLanguageCode = "en";
        static Dictionary<string, Dictionary<string, string>> terms;

        public static event OnLocalizeCallback OnLocalizeEvent;

        public static string CurrentLanguageCode
        {
            get { return currentLanguageCode; }
            set
            {
                currentLanguageCode = value;
                OnLocalizeEvent?.Invoke();
            }
        }

        static Dictionary<string, Dictionary<string, string>> Terms
        {
            get
            {
                if (terms == null)
                {
                    string file = Path.Combine(Prefabs.ResourcesFolder, "I2Languages.json");
                    terms = File.Exists(file)
                        ? JsonMapper.ToObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file))
                        : new Dictionary<string, Dictionary<string, string>>();
                }
                return terms;
            }
        }

        /// <summary>The term's text in the current language, else in English, else null.</summary>
        public static string GetTermTranslation(string term)
        {
            if (term == null || !Terms.TryGetValue(term, out var texts)) return null;
            if (texts.TryGetValue(currentLanguageCode, out var text) || texts.TryGetValue("en", out text)) return text;
            return null;
        }

        public static T GetCurrentLanguageOfText<T>(T cn, T en, T ja, T ko, T tw)
        {
            switch (currentLanguageCode)
            {
                case "zh-CN": return cn;
                case "ja": return ja;
                case "ko": return ko;
                case "zh-TW": return tw;
                default: return en;
            }
        }

        /// <summary>Moves a text by the offset given for the current language.</summary>
        public static void AdjustTextPosition(Transform text, Vector3 cn, Vector3 en, Vector3 ja, Vector3 ko, Vector3 tw)
        {
            if (text == null) return;
            text.localPosition += GetCurrentLanguageOfText(cn, en, ja, ko, tw);
        }
    }

    /// <summary>Shows its term's translation on the Text beside it, again after each language change.</summary>
    public class Localize : MonoBehaviour
    {
        public string Term;

        public void SetTerm(string term)
        {
            Term = term;
            OnLocalize();
        }

        void OnEnable()
        {
            LocalizationManager.OnLocalizeEvent += OnLocalize;
            OnLocalize();
        }

        void OnDisable()
        {
            LocalizationManager.OnLocalizeEvent -= OnLocalize;
        }

        public void OnLocalize()
        {
            var text = GetComponent<Text>();
            if (text == null || string.IsNullOrEmpty(Term)) return;
            text.text = LocalizationManager.GetTermTranslation(Term) ?? Term;
        }
    }
}
