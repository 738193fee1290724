/// <summary>
/// Static relay for sign-in, sign-out and song-record changes: listeners subscribe to the three
/// events, and each notify method raises its event synchronously within the caller's call.
/// </summary>
public class AuthListener
{
    public delegate void OnLoggedIn();

    public delegate void OnLoggedOut();

    public delegate void OnSongRecordsUpdated();

    public static event OnLoggedIn onLoggedIn;

    public static event OnLoggedOut onLoggedOut;

    public static event OnSongRecordsUpdated onSongRecordsUpdated;

    public static void notifyOnLoggedIn()
    {
        // An event with no subscribers is null, so this check keeps the notify call from throwing.
        if (onLoggedIn != null)
        {
            onLoggedIn();
        }

    }

    public static void notifyOnLoggedOut()
    {
        if (onLoggedOut != null)
        {
            onLoggedOut();
        }
    }

    public static void notifyOnSongRecordsUpdated()
    {
        if (onSongRecordsUpdated != null)
        {
            onSongRecordsUpdated();
        }
    }
}
