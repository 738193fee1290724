using System.IO;
using UnityEngine;

namespace Lean.Localization
{
    /// <summary>
    /// The game's add-on to Lean Localization: it reads a language's phrases and hands them to
    /// LeanLocalization. The English phrases shipped in Resources/Localization/EN.txt are the
    /// base; the file that the language update downloads, persistentDataPath/Localization/CODE.txt,
    /// replaces them phrase by phrase.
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
        /// or starting with "//" are skipped. Without a downloaded file, the shipped phrases stay.
        /// </summary>
        public void LoadFromSource(string languageCode)
        {
            TextAsset shipped = Resources.Load<TextAsset>(Constant.LOCALIZATION_FOLDER + "/EN");
            if (shipped != null)
            {
                AddPhrases(shipped.text.Split('\n'));
            }
            string path = Path.Combine(Application.persistentDataPath, Path.Combine(Constant.LOCALIZATION_FOLDER, languageCode.ToUpper() + ".txt"));
            if (!File.Exists(path))
            {
                Log("no downloaded file for " + languageCode);
                return;
            }
            AddPhrases(File.ReadAllLines(path));
        }

        static void AddPhrases(string[] lines)
        {
            foreach (string line in lines)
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
