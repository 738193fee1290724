/*
 * Routes the Escape key, which Unity also reports for the Android back button, to a shared stack
 * of listeners. Only the most recently added listener is asked, and it is popped when it returns
 * true.
 */
using UnityEngine;
using System.Collections.Generic;

public interface BackPressListener
{
    bool onBackPress();
}

public class BackPressHandler : MonoBehaviour
{
    private static List<BackPressListener> listeners = new List<BackPressListener>();

    void Start()
    {
        // Keeps this handler alive across scene loads, so the static stack keeps being served.
        MonoBehaviour.DontDestroyOnLoad(this);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            onBackPress();
        }
    }

    private void onBackPress()
    {
        if (listeners.Count > 0)
        {
            bool isRemove = listeners[listeners.Count - 1].onBackPress();
            if (isRemove)
            {
                listeners.RemoveAt(listeners.Count - 1);
            }
        }
    }


    public static void addListener(BackPressListener listener)
    {
        // Duplicates are ignored, so a listener appears in the stack at most once.
        if (listeners.IndexOf(listener) < 0)
        {
            listeners.Add(listener);
        }
    }

    public static void removeListener(BackPressListener listener)
    {
        listeners.Remove(listener);
    }
}
