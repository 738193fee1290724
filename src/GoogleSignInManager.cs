/// <summary>
/// The game's front to Google sign-in. No Google sign-in is wired in this build, so there is
/// never a session to end.
/// </summary>
public class GoogleSignInManager
{
    // The provider id stored for users who signed in with Google.
    public const string ID = "Google";

    static GoogleSignInManager instance;

    public static GoogleSignInManager getInstance()
    {
        if (instance == null)
        {
            instance = new GoogleSignInManager();
        }
        return instance;
    }

    public void signOut()
    {
    }
}
