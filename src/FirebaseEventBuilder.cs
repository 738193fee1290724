using System.Collections.Generic;
using Firebase.Analytics;

/// <summary>
/// One analytics event: a name and its parameters, added in a chain. Building does not send it;
/// RubyAnalytics.logFirebaseEvent does.
/// </summary>
public class FirebaseEventBuilder
{
    internal readonly string name;
    internal readonly List<Parameter> parameters = new List<Parameter>();

    public FirebaseEventBuilder(string name)
    {
        this.name = name;
    }

    public FirebaseEventBuilder addStringValue(string key, string value)
    {
        parameters.Add(new Parameter(key, value));
        return this;
    }

    public FirebaseEventBuilder addDoubleValue(string key, double value)
    {
        parameters.Add(new Parameter(key, value));
        return this;
    }

    public FirebaseEventBuilder addLongValue(string key, long value)
    {
        parameters.Add(new Parameter(key, value));
        return this;
    }
}
