// Part of the stand-in for the Unity player: the song list's popups and dialogs: NewSongUnlocked, DialogUnlockSong, DialogSongRewarded and LoadingSong.
namespace Host
{
    public static partial class Scenes
    {
        static void NewSongUnlocked() { }
        static void DialogUnlockSong() { }
        static void DialogSongRewarded() { }
        static void LoadingSong() { }
    }
}
