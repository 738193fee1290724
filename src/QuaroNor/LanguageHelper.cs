using Lean.Localization;

namespace QuaroNor
{
    public class LanguageHelper
    {
        /// <summary>
        /// Makes the saved language current, with the phrases of its downloaded file if there is
        /// one. User.main must exist.
        /// </summary>
        public static void loadLanguageFileFromLocal()
        {
            string languageCode = User.main.languageCode;
            if (LeanLocalizationLoader.instance != null)
            {
                LeanLocalizationLoader.instance.LoadFromSource(languageCode);
            }
            LeanLocalization.CurrentLanguage = languageCode;
        }
    }
}
