/*
 * Song row in the new-songs dialog. Play runs a chain of callbacks: load the song, switch to
 * normal mode, close the dialog, fade out the songbook, mark a new song as played, then load the
 * themed gameplay scene, replacing the current scenes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace QuaroNor.UI
{
	/// <summary>
	/// Song row in the new-songs dialog, which sets it up as a SongHolder. Play loads the song,
	/// closes the dialog (and with it the popup queue) and the songbook, then loads gameplay.
	/// </summary>
	public class UnlockedSongHolder : SongHolder
	{
		public Text textSongTitle;

		internal void setSongData(SongData songData)
		{
			this.songData = songData;

			this.textSongTitle.text = songData.title;

			// Shows the "new" icon for unplayed new songs.
			onSetSongData();
		}

		public override void onClickButtonPlay()
		{
			Debug.Log("====> UnlockedSongHolder.onClickButtonPlay");
			var songBook = GameObject.FindObjectOfType<Songbook>();
			if (!songBook.isAnimating)
			{
				RubyAnalytics.logEventAction("all_song_play_count", "song_title", this.songData.title);

				print("play: " + songData.file);
				
				GameManager.songData = this.songData;

				SongPreviewer.instance.stop();
				SoundManager.playSoundOnClick();

				// Set before loading starts, so repeated taps during the chain are ignored.
				songBook.isAnimating = true;

				SongHelper.loadSong(songData, delegate
				{
					GameManager.setGameMode(GameManager.MODE_NOMAL);

					FindObjectOfType<UnlockedSongScene>().closeDialog(delegate
					{
						FindObjectOfType<Songbook>().startDisappearanceEffect(delegate
						{
							// A new song is marked as played only at the last step, just before
							// the scene switch.
							if (songData.isNewSong)
							{
								SongHelper.setPlayedForNewSong(songData);
							}
							string sceneName = GameSystem.currentTheme == Themes.Theme2 ? "TwistTheBall-PlatformJumper/Scene/TwistTheme2" : "TwistTheBall-PlatformJumper/Scene/TwistTheme1";
							// Unlike the endless row, this load is not additive, so the current
							// scenes are unloaded.
							SceneManager.LoadSceneAsync(sceneName);
						});
					});
				});
			}
		}

		/// <summary>
		/// Runs the same close-dialog, fade-songbook and scene-load chain as Play, but without
		/// loading the song or setting `isAnimating`.
		/// </summary>
		void loadScene()
		{
			GameManager.setGameMode(GameManager.MODE_NOMAL);

			FindObjectOfType<UnlockedSongScene>().closeDialog(delegate
			{
				FindObjectOfType<Songbook>().startDisappearanceEffect(delegate
				{
					if (songData.isNewSong)
					{
						SongHelper.setPlayedForNewSong(songData);
					}
					string sceneName = GameSystem.currentTheme == Themes.Theme2 ? "TwistTheBall-PlatformJumper/Scene/TwistTheme2" : "TwistTheBall-PlatformJumper/Scene/TwistTheme1";
					SceneManager.LoadSceneAsync(sceneName);
				});
			});
		}
	}
}
