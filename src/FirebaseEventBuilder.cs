using System.Collections.Generic;

/// <summary>
/// One analytics event: a name and its parameters, added in a chain. Building does not send it;
/// RubyAnalytics.logFirebaseEvent does.
/// </summary>
public class FirebaseEventBuilder
{
    internal readonly string name;
    internal readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

    public FirebaseEventBuilder(string name)
    {
        this.name = name;
    }

    public FirebaseEventBuilder addStringValue(string key, string value)
    {
        parameters[key] = value;
        return this;
    }

    public FirebaseEventBuilder addDoubleValue(string key, double value)
    {
        parameters[key] = value;
        return this;
    }

    public FirebaseEventBuilder addLongValue(string key, long value)
    {
        parameters[key] = value;
        return this;
    }
}
