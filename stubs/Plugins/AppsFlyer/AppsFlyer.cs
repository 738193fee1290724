// Stand-in for the AppsFlyer Unity SDK (install attribution). Nothing is sent anywhere; the conversion data request
// answers at once with empty data, sent by name to the callback object as the SDK does.
using UnityEngine;

public static class AppsFlyer
{
    public static void setIsDebug(bool shouldEnable) { }

    public static void setAppID(string appID) { }

    public static void init(string devKey)
    {
        Debug.Log("AppsFlyer: init");
    }

    public static void loadConversionData(string callbackObject)
    {
        GameObject receiver = GameObject.Find(callbackObject);
        if (receiver != null) receiver.SendMessage("didReceiveConversionData", "{}");
    }
}
