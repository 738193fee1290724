// Part of the stand-in for the Unity player: the song list's popups and dialogs: NewSongUnlocked, DialogUnlockSong, DialogSongRewarded and LoadingSong.
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The new-songs popup: a list whose child 0 holds the rows, made from a song row prefab.</summary>
        static void NewSongUnlocked()
        {
            var dialog = DialogRoot<UnlockedSongScene>("NewSongUnlocked");
            Kit.Child(dialog.listview, "Content", typeof(RectTransform));
            dialog.prefabSongHolder = Kit.Prefab(() =>
            {
                var row = SongRow(Kit.Child(null, "SongHolder", typeof(RectTransform)).AddComponent<UnlockedSongHolder>());
                Kit.Child(row.transform, "devider");
                return row.gameObject;
            });
        }

        static void DialogUnlockSong()
        {
            // The root is the receiver the ad bridge's callback names ("Canvas").
            var dialog = DialogRoot<global::DialogUnlockSong>("Canvas");
            dialog.description = Kit.Child(dialog.transform.GetChild(0), "Description", typeof(Text)).AddComponent<LocalizedMappingText>();
            Kit.Inspector(dialog.description, "phraseName", "stars_to_unlock");
        }

        static void DialogSongRewarded()
        {
            var dialog = DialogRoot<global::DialogSongRewarded>("DialogSongRewarded");
            dialog.songHolder = SongRow(dialog.transform.GetChild(0), "SongHolder");
        }

        static void LoadingSong()
        {
            DialogRoot<LoadingProgress>("LoadingSong");
        }
    }
}
