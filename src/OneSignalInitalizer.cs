using UnityEngine;
using UnityEngine.SceneManagement;

using System.Collections.Generic;
using QuaroNor;

/// <summary>
/// Sets up OneSignal once its Start runs and records when the app is opened from a notification.
/// </summary>
public class OneSignalInitalizer : MonoBehaviour
{
    static OneSignal.NotificationOpened onNotificationOpened;

    void Start()
    {
        OneSignal.UnityBuilder builder = OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID");
        // The delegate is kept in a static field and created only once across repeated Starts.
        if (onNotificationOpened == null)
        {
            onNotificationOpened = new OneSignal.NotificationOpened(HandleNotificationOpened);
        }
        // The open handler is given to the builder before EndInit completes the setup.
        builder.HandleNotificationOpened(onNotificationOpened).EndInit();

        // Additional builder configuration options:
        // InFocusDisplaying - How OneSignal notifications will show when one is received while your app is in focus.
        // Unity 5.2 and Later default: OSInFocusDisplayOption.Notification
        // Unity 5.0, 5.1 default: OSInFocusDisplayOption.InAppAlert
        OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
    }

    // Gets called when the player opens the notification.
    static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
        OSNotificationPayload payload = result.notification.payload;
        Dictionary<string, object> additionalData = payload.additionalData;
        string message = payload.body;
        string action = result.action.actionID;
        print("OneSignal: HandleNotificationOpened: " + message);
        // A notification with a type (a new song, news) waits for the song list, which reads its values as text;
        // any other, the weekly challenge's, opens the challenge.
        object type;
        if (additionalData != null && additionalData.TryGetValue("type", out type) && !"challenge".Equals(type))
        {
            var data = new Dictionary<string, string>();
            foreach (KeyValuePair<string, object> pair in additionalData)
            {
                data[pair.Key] = System.Convert.ToString(pair.Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            GameSystem.pendingNotifications.Add(data);
        }
        else
        {
            GameSystem.openFromOneSignalNotification = true;
        }
    }
}
