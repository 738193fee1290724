/*
 * Song row for endless mode: it shows the stored best score for its song file and, on Play, starts
 * endless gameplay. Play is ignored while the songbook is animating. Otherwise it sets
 * `isAnimating` so further taps are ignored, hands the song to GameManager and stops any preview.
 * A coroutine then switches to endless mode, dismisses the songbook and loads the themed gameplay
 * scene additively.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace QuaroNor.UI
{
	public class SongHolderEndless : MonoBehaviour
	{
		public Text textBestScore;

		public SongData songData;

		internal void setSongData(SongData songData)
		{
			this.songData = songData;
			this.textBestScore.text = Score.loadBestScore(songData.file).ToString();
		}

		public void updateUI()
		{
			this.textBestScore.text = Score.loadBestScore(this.songData.file).ToString();
		}

		public void onClickButtonPlay()
		{
			Debug.Log("====> SongHolderEndless.onClickButtonPlay");
			var songBook = GameObject.FindObjectOfType<Songbook>();
			if (!songBook.isAnimating)
			{
				GameManager.songData = this.songData;

				SongPreviewer.instance.stop();
				SoundManager.playSoundOnClick();
				StartCoroutine(loadGameplayScene());

				songBook.isAnimating = true;

				RubyAnalytics.logEventCount("endless_play_count");
			}
		}

		IEnumerator loadGameplayScene()
		{
			GameManager.setGameMode(GameManager.MODE_ENDLESS);
			GameObject.FindObjectOfType<Songbook>().disappearNDestroy(null);

			// The wait lets the songbook's disappearance run before the gameplay scene starts
			// loading.
			yield return new WaitForSeconds(0.7f);

			string sceneName = GameSystem.currentTheme == Themes.Theme2 ? "TwistTheBall-PlatformJumper/Scene/TwistTheme2" : "TwistTheBall-PlatformJumper/Scene/TwistTheme1";
			SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
		}
	}
}
