/*
 * Chooses the active theme and stores it in GameSystem. A positive id maps to the Themes value at
 * id minus one, so id 1 gives the first value; id 0 means a random theme. initTheme reads the
 * saved id from PlayerPrefs, while switchTheme takes it from RemoteConfig and saves it back.
 */
using UnityEngine;

namespace QuaroNor
{
    public class ThemeHelper : MonoBehaviour
    {
        public static void initTheme()
        {
            GameSystem.currentThemeId = PlayerPrefs.GetInt("current_theme_id", 0);

            if (GameSystem.currentThemeId > 0)
            {
                GameSystem.currentTheme = (Themes)(GameSystem.currentThemeId - 1);
            }
            else
            {
                GameSystem.currentTheme = Utils.randomEnumValue<Themes>();
            }
        }

        public static void switchTheme()
        {
            GameSystem.currentThemeId = RemoteConfig.getInstance().getGameplayThemeId();

            if (GameSystem.currentThemeId > 0)
            {
                GameSystem.currentTheme = (Themes)(GameSystem.currentThemeId - 1);
            }
            else
            {
                Themes lastTheme = GameSystem.currentTheme;
                GameSystem.currentTheme = Utils.randomEnumValue<Themes>();
                // Redraws until the random pick differs from the theme in use before the call.
                while (lastTheme == GameSystem.currentTheme)
                    GameSystem.currentTheme = Utils.randomEnumValue<Themes>();
            }

            // Stores the id, not the theme, so a random pick is saved as 0 and initTheme draws
            // randomly again.
            PlayerPrefs.SetInt("current_theme_id", GameSystem.currentThemeId);
            PlayerPrefs.Save();
        }
    }
}
