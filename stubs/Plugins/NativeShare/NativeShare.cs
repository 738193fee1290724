// Stand-in for the NativeShare plug-in (Android share sheet): the share is only logged.
using UnityEngine;

public static class NativeShare
{
    public static void Share(string body, string filePath, string url, string subject, string mimeType, bool chooser, string chooserText)
    {
        Debug.Log("NativeShare: " + body + " [" + filePath + ", " + mimeType + "]");
    }
}
