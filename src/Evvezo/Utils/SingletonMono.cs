/*
 * Gives each MonoBehaviour type T one shared instance, found lazily: the instance getter returns
 * null outside play mode, otherwise reuses the cached component, then searches the scene for one,
 * and only then creates a new GameObject carrying T.
 */
using UnityEngine;

namespace Evvezo.Utils
{
    public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour
    {


        static T singleton;
        public static T instance
        {
            get
            {
                if (!Application.isPlaying)
                {
                    return null;
                }
                if (singleton == null)
                {
                    singleton = FindObjectOfType(typeof(T)) as T;
                    if (singleton == null)
                    {
                        GameObject singletonGameObject = new GameObject();
                        // A T named Player gives an object named "[@Player]".
                        singletonGameObject.name = "[@" + typeof(T).Name + "]";
                        singleton = singletonGameObject.AddComponent<T>();
                    }
                }
                return singleton;
            }
        }

        public static T Instance
        {
            get
            {
                return instance;
            }
        }


        public static bool IsInstanceValid()
        {
            // Checks only the cache, so unlike instance it never searches or creates.
            return singleton != null;
        }

        void Reset()
        {
            gameObject.name = typeof(T).Name;
        }
    }

}
