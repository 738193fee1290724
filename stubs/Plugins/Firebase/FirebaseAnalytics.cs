// Stand-in for the Firebase Analytics Unity SDK (namespace Firebase.Analytics). Nothing is sent anywhere: each event,
// with its parameters, and each user property is written to the log.
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Debug.Log("Firebase event " + name + string.Concat(parameters.Select(p => " " + p)));
        }

        public static void SetUserProperty(string name, string property)
        {
            Debug.Log("Firebase user property " + name + " = " + property);
        }
    }

    // One event parameter: a name with a string, integer or floating-point value.
    public class Parameter
    {
        readonly string name;
        readonly object value;

        public Parameter(string parameterName, string parameterValue) { name = parameterName; value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { name = parameterName; value = parameterValue; }
        public Parameter(string parameterName, double parameterValue) { name = parameterName; value = parameterValue; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}={1}", name, value);
        }
    }
}
