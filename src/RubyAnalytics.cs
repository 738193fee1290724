using System.Collections.Generic;
using System.Text;

/// <summary>
/// The game's analytics front. No analytics service is reachable here, so every event and user
/// property is written to the log, keeping its name and parameters.
/// </summary>
public static class RubyAnalytics
{
    private static void Log(object message)
    {
        QuaroNor.Utils.Log("RubyAnalytics", message);
    }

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
        Log("user property " + name + " = " + value);
    }

    public static void logAppFlyerEvent(string eventName)
    {
        send(eventName);
    }

    public static void logFirebaseEvent(FirebaseEventBuilder builder)
    {
        StringBuilder text = new StringBuilder(builder.name);
        foreach (KeyValuePair<string, object> parameter in builder.parameters)
        {
            text.Append(' ').Append(parameter.Key).Append('=').Append(parameter.Value);
        }
        Log(text);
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

    public static void logEventLoadSongError(SongData songData)
    {
        send("load_song_error", "song_id", songData.songId, "song_title", songData.title);
    }

    /// <summary>
    /// Key and value alternate; a pair whose key is null is left out, as callers pass null keys.
    /// </summary>
    static void send(string eventName, params object[] keysAndValues)
    {
        FirebaseEventBuilder builder = new FirebaseEventBuilder(eventName);
        for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
        {
            if (keysAndValues[i] != null)
            {
                builder.parameters[(string)keysAndValues[i]] = keysAndValues[i + 1];
            }
        }
        logFirebaseEvent(builder);
    }
}
