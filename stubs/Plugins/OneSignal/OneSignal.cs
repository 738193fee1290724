// Stand-in for the OneSignal Unity SDK (push notifications): the init builder, tags, and the opened-notification
// handler. No push service is reached; a test or the host delivers an opened notification through
// OneSignal.DeliverNotificationOpened.
using System.Collections.Generic;
using UnityEngine;

public static class OneSignal
{
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public enum OSInFocusDisplayOption { Notification }

    public static OSInFocusDisplayOption inFocusDisplayType = OSInFocusDisplayOption.Notification;

    static NotificationOpened openedHandler;
    // The notification the app was launched from waits for the handler, as the SDK holds it until init.
    static OSNotificationOpenedResult launchedFrom;

    public static UnityBuilder StartInit(string appId) => new UnityBuilder(appId);

    public class UnityBuilder
    {
        readonly string appId;
        NotificationOpened opened;

        internal UnityBuilder(string appId) { this.appId = appId; }

        public UnityBuilder HandleNotificationOpened(NotificationOpened handler)
        {
            opened = handler;
            return this;
        }

        public void EndInit()
        {
            openedHandler = opened;
            Debug.Log("OneSignal: initialised for app " + appId);
            if (launchedFrom != null && openedHandler != null) { OSNotificationOpenedResult result = launchedFrom; launchedFrom = null; openedHandler(result); }
        }
    }

    public static void SendTag(string key, string value)
    {
        Debug.Log("OneSignal: tag " + key + " = " + value);
    }

    // The user opens a notification with this text and data: the handler given at init gets it.
    public static void DeliverNotificationOpened(string body, Dictionary<string, object> additionalData = null, string actionID = null)
    {
        var result = new OSNotificationOpenedResult
        {
            notification = new OSNotification { payload = new OSNotificationPayload { body = body, additionalData = additionalData ?? new Dictionary<string, object>() } },
            action = new OSNotificationAction { actionID = actionID },
        };
        if (openedHandler != null) openedHandler(result);
        else launchedFrom = result;
    }
}

public class OSNotificationOpenedResult
{
    public OSNotification notification;
    public OSNotificationAction action;
}

public class OSNotification
{
    public OSNotificationPayload payload;
}

public class OSNotificationPayload
{
    public string body;
    public Dictionary<string, object> additionalData;
}

public class OSNotificationAction
{
    public string actionID;
}
