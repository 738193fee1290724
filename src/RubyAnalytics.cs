/*
 * Forwards the game's analytics calls to Firebase Analytics. Most logging methods pass an event
 * name and up to three key-value pairs to send. send packs them into a FirebaseEventBuilder and
 * logs it through logFirebaseEvent. setUserProperty calls Firebase directly. init and
 * processConversionData only write to the debug log.
 */
using Firebase.Analytics;

/// <summary>
/// The game's analytics front: events and user properties go to Firebase Analytics.
/// </summary>
public static class RubyAnalytics
{
    private static void Log(object message)
    {
        QuaroNor.Utils.Log("RubyAnalytics", message);
    }

    /// <summary>
    /// Only logs, so Firebase sees nothing from this call.
    /// </summary>
    public static void init()
    {
        Log("init");
    }

    public static void processConversionData(string conversionData)
    {
        Log("conversion data: " + conversionData);
    }

    public static void setUserProperty(string name, string value)
    {
        FirebaseAnalytics.SetUserProperty(name, value);
    }

    /// <summary>
    /// Sends the bare event name with no parameters, just as logEventCount does.
    /// </summary>
    public static void logAppFlyerEvent(string eventName)
    {
        send(eventName);
    }

    public static void logFirebaseEvent(FirebaseEventBuilder builder)
    {
        FirebaseAnalytics.LogEvent(builder.name, builder.parameters.ToArray());
    }

    public static void logEventCount(string eventName)
    {
        send(eventName);
    }

    public static void logEventAction(string eventName, string action)
    {
        send(eventName, "action", action);
    }

    public static void logEventAction(string eventName, string key, string value)
    {
        send(eventName, key, value);
    }

    public static void logEventActionLabel(string eventName, string key1, string value1, string key2, string value2)
    {
        send(eventName, key1, value1, key2, value2);
    }

    public static void logEventActionValue(string eventName, string key1, string value1, string key2, int value2)
    {
        send(eventName, key1, value1, key2, value2);
    }

    public static void logEvent(string eventName, string key1, string value1, string key2, string value2, string key3, int value3)
    {
        send(eventName, key1, value1, key2, value2, key3, value3);
    }

    /// <summary>
    /// songData must not be null, since songId and title are read straight from it.
    /// </summary>
    public static void logEventLoadSongError(SongData songData)
    {
        send("load_song_error", "song_id", songData.songId, "song_title", songData.title);
    }

    /// <summary>
    /// Key and value alternate, each value a string or an int; a pair whose key is null is left
    /// out, as callers pass null keys.
    /// </summary>
    static void send(string eventName, params object[] keysAndValues)
    {
        FirebaseEventBuilder builder = new FirebaseEventBuilder(eventName);
        // The i + 1 bound drops a trailing key that has no value; five items give two pairs.
        for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
        {
            string key = (string)keysAndValues[i];
            if (key == null)
            {
                continue;
            }
            // Only a boxed int becomes a long parameter; every other value is cast to string, so
            // callers must pass strings or ints.
            if (keysAndValues[i + 1] is int)
            {
                builder.addLongValue(key, (int)keysAndValues[i + 1]);
            }
            else
            {
                builder.addStringValue(key, (string)keysAndValues[i + 1]);
            }
        }
        logFirebaseEvent(builder);
    }
}
