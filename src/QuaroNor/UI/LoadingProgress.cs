using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuaroNor.UI
{
    /// <summary>
    /// The "LoadingSong" dialog shown while a song's files download.
    /// </summary>
    public class LoadingProgress : Dialog
    {
        public Text songTitle;
        public Image progressBar;
        public Text progressLabel;

        public void setSongTitle(string title)
        {
            songTitle.text = title;
        }

        /// <summary>
        /// progress runs from 0 to 1; the bar is a filled image.
        /// </summary>
        public void setProgress(float progress)
        {
            progressBar.fillAmount = progress;
            progressLabel.text = Mathf.RoundToInt(progress * 100) + "%";
        }

        /// <summary>
        /// Closing gives up the download, and the song list takes taps again.
        /// </summary>
        public override void onClickButtonClose()
        {
            SongHelper.cancelDownload();
            Songbook songbook = FindObjectOfType<Songbook>();
            if (songbook != null)
                songbook.isAnimating = false;
            base.onClickButtonClose();
        }

        public override bool onBackPress()
        {
            onClickButtonClose();
            return true;
        }

        protected override void removeSelf()
        {
            SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/LoadingSong");
        }
    }
}
