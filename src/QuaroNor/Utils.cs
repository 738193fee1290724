using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Random = UnityEngine.Random;

namespace QuaroNor
{
    /// <summary>
    /// Small helpers shared by the whole game. Static so that setAlpha and setY also work as
    /// extension methods.
    /// </summary>
    public static class Utils
    {
        const string PREFS_PLAYED_FIRST_TIME = "played_in_the_first_time";

        public static void Log(string tag, object message)
        {
            Debug.Log(tag + ": " + message);
        }

        /// <summary>
        /// True until setPlayedInTheFirstTime is called once; the flag is kept in PlayerPrefs.
        /// </summary>
        public static bool isPlayInTheFirstTime()
        {
            return PlayerPrefs.GetInt(PREFS_PLAYED_FIRST_TIME, 0) == 0;
        }

        public static void setPlayedInTheFirstTime()
        {
            PlayerPrefs.SetInt(PREFS_PLAYED_FIRST_TIME, 1);
            PlayerPrefs.Save();
        }

        public static Color setAlpha(this Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }

        public static Vector3 setY(this Vector3 vector, float y)
        {
            vector.y = y;
            return vector;
        }

        /// <summary>
        /// Requests url (file:// too) and hands the finished request to onLoaded.
        /// </summary>
        public static IEnumerator loadFromPath(string url, Action<WWW> onLoaded)
        {
            WWW www = new WWW(url);
            yield return www;
            onLoaded(www);
        }

        /// <summary>
        /// A relative folder is taken under persistentDataPath; missing parents are created too.
        /// </summary>
        public static void ensureFolderExists(string folder)
        {
            Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, folder));
        }

        public static bool doesFileExist(string path)
        {
            return File.Exists(Path.Combine(Application.persistentDataPath, path));
        }

        public static T randomEnumValue<T>()
        {
            Array values = Enum.GetValues(typeof(T));
            return (T)values.GetValue(Random.Range(0, values.Length));
        }

        public static T randomOne<T>(List<T> list)
        {
            return list[Random.Range(0, list.Count)];
        }

        public static List<T> filter<T>(List<T> list, Predicate<T> match)
        {
            return list.FindAll(match);
        }

        /// <summary>
        /// Up to count distinct elements in random order; fewer when the list is shorter.
        /// </summary>
        public static List<T> sample<T>(List<T> list, int count)
        {
            List<T> pool = new List<T>(list);
            List<T> result = new List<T>();
            while (result.Count < count && pool.Count > 0)
            {
                int index = Random.Range(0, pool.Count);
                result.Add(pool[index]);
                pool.RemoveAt(index);
            }
            return result;
        }

        public static string stringify<T>(List<T> list)
        {
            if (list == null)
            {
                return "null";
            }
            return "[" + string.Join(", ", list) + "]";
        }

        /// <summary>
        /// MD5 of the UTF-8 bytes as lowercase hex.
        /// </summary>
        public static string Md5Sum(string text)
        {
            byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text));
            StringBuilder hex = new StringBuilder();
            foreach (byte b in hash)
            {
                hex.Append(b.ToString("x2"));
            }
            return hex.ToString();
        }
    }
}
