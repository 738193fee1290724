using System.IO;
using UnityEngine;

namespace Lean.Localization
{
    /// <summary>
    /// The game's add-on to Lean Localization: it reads a language's phrases from the file that
    /// the language update downloads, persistentDataPath/Localization/CODE.txt, and hands them
    /// to LeanLocalization.
    /// </summary>
    public class LeanLocalizationLoader : MonoBehaviour
    {
        public static LeanLocalizationLoader instance;

        private static void Log(object message)
        {
            QuaroNor.Utils.Log("LeanLocalizationLoader", message);
        }

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// One phrase a line, "Name = Text"; "\n" in the text is a line break. Lines without "="
        /// or starting with "//" are skipped. Without a file, nothing changes.
        /// </summary>
        public void LoadFromSource(string languageCode)
        {
            string path = Path.Combine(Application.persistentDataPath, Path.Combine(Constant.LOCALIZATION_FOLDER, languageCode.ToUpper() + ".txt"));
            if (!File.Exists(path))
            {
                Log("no file for " + languageCode);
                return;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                int separator = line.IndexOf('=');
                if (separator <= 0 || line.StartsWith("//"))
                {
                    continue;
                }
                string name = line.Substring(0, separator).Trim();
                string text = line.Substring(separator + 1).Trim().Replace("\\n", "\n");
                LeanLocalization.AddPhrase(name, text);
            }
        }
    }
}
