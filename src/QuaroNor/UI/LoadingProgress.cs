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

        protected override void removeSelf()
        {
            SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/LoadingSong");
        }
    }
}
