/*
 * Shows a rewarded song through its SongHolder; removing the dialog stops the song preview and
 * unloads its additive scene.
 */
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DialogSongRewarded : Dialog
{
    public SongHolder songHolder;

    public void setData(SongData songData)
    {
        songHolder.setSongData(songData);
    }

    protected override void removeSelf()
    {
        QuaroNor.SongPreviewer.instance.stop();
        SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogSongRewarded");
    }
}
