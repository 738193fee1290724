// Stand-in for the native Android side the game calls through AndroidJavaClass: the ad bridge (Java classes
// com.kdivs.KdTool and com.selrobex.KdTool) and the activity's toasts (com.unity3d.player.UnityPlayerActivity).
// An ad is always ready and is watched to the end: when a call names a callback "Object,Method,arg", the bridge sends
// it as the native side does (UnitySendMessage). "exit" quits the game.
using UnityEngine;

public static class KdTool
{
    /// <summary>Hands the Java classes' calls to this stand-in.</summary>
    public static void Register()
    {
        AndroidJavaObject.StandIns["com.kdivs.KdTool"] = Call;
        AndroidJavaObject.StandIns["com.selrobex.KdTool"] = Call;
        AndroidJavaObject.StandIns["com.unity3d.player.UnityPlayerActivity"] = (method, args) =>
        {
            Debug.Log("Toast: " + string.Join(" ", args));
            return null;
        };
    }

    static object Call(string method, object[] args)
    {
        switch (method)
        {
            case "getBlack":
                return 1; // an ad is ready
            case "exit":
                Application.Quit();
                return null;
            case "showKds":
                Debug.Log("KdTool: ad shown: " + string.Join(", ", args));
                if (args.Length > 2 && args[2] is string callback)
                {
                    string[] parts = callback.Split(',');
                    GameObject target = GameObject.Find(parts[0]);
                    if (target != null) target.SendMessage(parts[1], parts.Length > 2 ? parts[2] : null, SendMessageOptions.DontRequireReceiver);
                }
                return null;
        }
        return null;
    }
}
