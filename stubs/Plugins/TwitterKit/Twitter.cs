// Stand-in for Twitter Kit for Unity (TwitterKit.Unity): the compose call. Nothing is posted from this machine, so
// the compose sheet reports that the user cancelled.
using System;
using UnityEngine;

namespace TwitterKit.Unity
{
    public class TwitterSession
    {
    }

    public class ApiError
    {
        public string message;
    }

    public static class Twitter
    {
        public static void Compose(TwitterSession session, string imageUri, string text, string[] hashtags,
            Action<string> successCallback, Action<ApiError> failureCallback, Action cancelCallback)
        {
            Debug.Log("Twitter: compose \"" + text + "\" " + string.Join(" ", hashtags ?? new string[0]));
            if (cancelCallback != null) cancelCallback();
        }
    }
}
