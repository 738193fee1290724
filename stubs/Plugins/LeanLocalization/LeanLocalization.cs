// Stand-in for Lean Localization (Carlos Wilkes), namespace Lean.Localization: the phrase table of the loaded
// language, the current language and culture, and the components that show a phrase and refresh when the
// language changes. The game's LeanLocalizationLoader fills the table through LeanLocalization.AddPhrase.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Lean.Localization
{
    public class LeanLocalization : MonoBehaviour
    {
        const string LanguageKey = "LeanLocalization.CurrentLanguage";
        static readonly Dictionary<string, LeanTranslation> translations = new Dictionary<string, LeanTranslation>();

        // Adds or replaces one phrase of the loaded language.
        public static void AddPhrase(string name, string text)
        {
            translations[name] = new LeanTranslation { Text = text };
        }

        // Kept in PlayerPrefs, where the game also reads it (User.cs); setting it refreshes every shown phrase.
        public static string CurrentLanguage
        {
            get { return PlayerPrefs.GetString(LanguageKey, "EN"); }
            set
            {
                PlayerPrefs.SetString(LanguageKey, value);
                LeanLocalizedBehaviour.UpdateAll();
            }
        }

        public static CultureInfo CurrentCulture { get; private set; } = CultureInfo.InvariantCulture;

        public static void SetCurrentCulture(string cultureName)
        {
            try { CurrentCulture = new CultureInfo(cultureName); }
            catch (ArgumentException) { CurrentCulture = CultureInfo.InvariantCulture; }
        }

        public void SetCurrentLanguage(string newLanguage)
        {
            CurrentLanguage = newLanguage;
        }

        // Null when the phrase is missing.
        public static LeanTranslation GetTranslation(string name)
        {
            return name != null && translations.TryGetValue(name, out LeanTranslation t) ? t : null;
        }

        public static string GetTranslationText(string name, string fallback = null)
        {
            LeanTranslation t = GetTranslation(name);
            return t != null ? t.Text : fallback;
        }
    }

    public class LeanTranslation
    {
        public string Text;
    }

    // Shows a phrase; updates when enabled, when its phrase name changes and when the language changes.
    public abstract class LeanLocalizedBehaviour : MonoBehaviour
    {
        static readonly List<LeanLocalizedBehaviour> shown = new List<LeanLocalizedBehaviour>();

        [SerializeField] string phraseName;

        public string PhraseName
        {
            get { return phraseName; }
            set
            {
                if (phraseName == value) return;
                phraseName = value;
                UpdateLocalization();
            }
        }

        public abstract void UpdateTranslation(LeanTranslation translation);

        public void UpdateLocalization()
        {
            UpdateTranslation(LeanLocalization.GetTranslation(phraseName));
        }

        protected virtual void OnEnable()
        {
            shown.Add(this);
            UpdateLocalization();
        }

        protected virtual void OnDisable()
        {
            shown.Remove(this);
        }

        internal static void UpdateAll()
        {
            shown.RemoveAll(b => b == null);
            foreach (LeanLocalizedBehaviour b in shown.ToArray()) b.UpdateLocalization();
        }
    }

    // Sets the Text on its object to the phrase; a missing phrase leaves the text as it is.
    public class LeanLocalizedText : LeanLocalizedBehaviour
    {
        public override void UpdateTranslation(LeanTranslation translation)
        {
            if (translation != null) GetComponent<Text>().text = translation.Text;
        }
    }

    // Shows its phrase as LeanLocalizedText does: the game sets no format arguments on it, it only enables it.
    public class LeanLocalizedTextArgs : LeanLocalizedBehaviour
    {
        public override void UpdateTranslation(LeanTranslation translation)
        {
            if (translation != null) GetComponent<Text>().text = translation.Text;
        }
    }
}
