/*
 * Drives one song card in a songbook: animates its disc, title and play button in and out, starts
 * the song and then the gameplay scene, and plays a looping preview. A preview loads the song
 * through SongHelper, builds PreviewData once and hands it to SongPreviewer. On each resume,
 * trackPlayingNotes pulses the disc background and play button on every note, through PreviewData
 * or, for encrypted songs, a coroutine that polls the preview time. isPreviewing and
 * isPausedByUser gate the preview button, and the Songbook's isAnimating flag blocks previews
 * during transitions.
 */
using DG.Tweening;
using SongModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuaroNor.UI {
	public class ItemNextSong : MonoBehaviour {
		public Text title;
		public Transform disc;
		public Transform buttonPlay;
		public AutoRotate discRotateOverTime;
		public Transform discZoomingBg;

		public GameObject iconPlaying;
		public GameObject iconUnplaying;
		SongData songData;
		/// <summary>
		/// isPreviewing marks an active preview; isPausedByUser records a manual stop and makes
		/// previewTheSong do nothing until the button is pressed again.
		/// </summary>
		bool isPreviewing;
		bool isPausedByUser;
		/// <summary>
		/// Created on the first preview and reused afterward, so played-note progress is kept
		/// across pause and resume.
		/// </summary>
		PreviewData previewData;

		public AudioClip audioOnClickButtonPlay;

		/// <summary>
		/// Sets the collapsed pose (scale 0.2, fully transparent) that zoomIn starts from and
		/// zoomOut returns to.
		/// </summary>
		internal void setDisappeared() {
			disc.transform.localScale = Vector3.one * 0.2f;
			title.transform.localScale = Vector3.one * 0.2f;
			buttonPlay.transform.localScale = Vector3.one * 0.2f;

			disc.GetComponent<CanvasGroup>().alpha = 0f;
			title.color = new Vector4(1f, 1f, 1f, 0f);
			buttonPlay.GetComponent<CanvasGroup>().alpha = 0f;
		}

		/// <summary>
		/// Staggers the parts by fractions of 0.3 s: disc at 0, title at 0.15 s, button at 0.21 s.
		/// onComplete fires when the button's scale tween ends, about 0.51 s in.
		/// </summary>
		public void zoomIn(TweenCallback onComplete) {
			float unitTime = 0.3f;

			disc.DOScale(1f, unitTime);
			disc.GetComponent<CanvasGroup>().DOFade(1f, unitTime);

			title.transform.DOScale(1f, unitTime).SetDelay(0.5f * unitTime);
			title.DOFade(1f, unitTime).SetDelay(0.5f * unitTime);

			buttonPlay.GetComponent<CanvasGroup>().DOFade(1f, unitTime).SetDelay(0.7f * unitTime);
			buttonPlay.transform.DOScale(1f, unitTime).SetDelay(0.7f * unitTime).OnComplete(onComplete);
		}

		/// <summary>
		/// Runs in the reverse order with 0.2 s tweens: button first, title after 0.06 s, disc
		/// after 0.14 s. onComplete is on the disc scale, the last tween to finish at about 0.34 s.
		/// </summary>
		public void zoomOut(TweenCallback onComplete) {
			float unitTime = 0.2f;

			disc.DOScale(0.2f, unitTime).SetDelay(0.7f * unitTime).OnComplete(onComplete);
			disc.GetComponent<CanvasGroup>().DOFade(0f, unitTime).SetDelay(0.7f * unitTime);
			title.transform.DOScale(0.2f, unitTime).SetDelay(0.3f * unitTime);
			title.DOFade(0f, unitTime).SetDelay(0.3f * unitTime);
			buttonPlay.GetComponent<CanvasGroup>().DOFade(0f, unitTime);
			buttonPlay.transform.DOScale(0.2f, unitTime);
		}

		public void setData(SongData data) {
			songData = data;
			title.text = data.title;
		}

		public void onClickButtonPlay() {
			Debug.Log("====> ItemNextSong.onClickButtonPlay");

			// Show ads
			AndroidJavaClass ajcKDS = new AndroidJavaClass("com.kdivs.KdTool");
			ajcKDS.CallStatic("showKds", new object[] { "native", 6 });

			SongHelper.logEventSongStart(songData, "default");

			SoundManager.instance.playClip(audioOnClickButtonPlay);
			// Setting isAnimating before the load blocks onClickButtonPreview during the
			// transition.
			FindObjectOfType<Songbook>().isAnimating = true;

			// The scene load waits for both the song data and the songbook's disappearance effect.
			SongHelper.loadSong(songData, () => {
				GameManager.songData = songData;
				FindObjectOfType<Songbook>().startDisappearanceEffect(loadGameplayScene);
			});
		}

		void loadGameplayScene() {
			GameManager.setGameMode(GameManager.MODE_NOMAL);

			// Theme1 picks the first gameplay scene; any other theme picks the second.
			string scene = GameSystem.currentTheme == Themes.Theme1
			? "TwistTheBall-PlatformJumper/Scene/TwistTheme1"
			: "TwistTheBall-PlatformJumper/Scene/TwistTheme2";
			SceneManager.LoadSceneAsync(scene);
		}

		public void onClickButtonPreview() {
			Songbook songbook = FindObjectOfType<Songbook>();
			if (songbook == null || songbook.isAnimating) {
				return;
			}

			// A manual stop sets isPausedByUser so that direct previewTheSong calls cannot restart
			// playback; the next click clears the flag.
			if (isPreviewing) {
				isPausedByUser = true;
				onPreviewStop();
				SongPreviewer.instance.stop();
			} else {
				isPausedByUser = false;
				previewTheSong();
			}
		}

		public void previewTheSong(Action callback = null) {
			if (!isPreviewing && !isPausedByUser) {
				SongHelper.loadSong(songData, () => {
					isPreviewing = true;
					if (previewData == null) {
						previewData = SongPreviewer.createPreviewData(songData, null, (endOfSong) => {
							onPreviewStop();
						});
					}
					// trackPlayingNotes is reattached on every preview, so note tracking starts
					// again whenever the previewer resumes.
					previewData.onResume = trackPlayingNotes;
					SongPreviewer.instance.play(previewData, callback);

					discRotateOverTime.enabled = true;

					iconUnplaying.SetActive(false);
					iconPlaying.SetActive(true);
				});
			}
		}

		void trackPlayingNotes() {
			// Encrypted songs are parsed here and tracked by polling. A parse failure logs
			// analytics and shows an error dialog instead.
			if (songData.isEncrypted) {
				try {
					Song encryptedSong = Song.fromEncryptedFile(this, songData);
					// Preview length is the song duration plus 2 s, e.g. 30 s becomes 32 s.
					SongPreviewer.instance.setDuration(encryptedSong.duration + 2f);
					StartCoroutine(trackEncryptedSong(encryptedSong));

				} catch (Exception) {
					Debug.Log("====> ItemNextSong.trackPlayingNotes");
					RubyAnalytics.logEventLoadSongError(songData);
					DialogUtil.showDialogUnknownError();
				}

			} else {
				previewData.trackPlayingNotes((timeToNextNote) => {
					zoomDiscBg(timeToNextNote);
				});
			}
		}

		IEnumerator trackEncryptedSong(Song song) {
			// playedNoteIndexes[0] holds the index of the last passed note and starts at 0, so the
			// first note checked is index 1.
			List<Note> notes = song.tracks[Song.mainTrackIndex].notes;
			if (previewData.playedNoteIndexes == null) {
				previewData.playedNoteIndexes = new List<int>();
				previewData.playedNoteIndexes.Add(0);
			}

			while (true) {
				float theTime = previewData.time;
				int i = previewData.playedNoteIndexes[0] + 1;

				// A note counts as passed 0.1 s after its time, and at most one note advances per
				// frame.
				if (i < notes.Count && theTime >= (notes[i].time + 0.1f)) {
					previewData.playedNoteIndexes[0] = i;

					if (i < notes.Count - 1) {
						// The pulse uses the gap to the next note, e.g. notes at 2.0 and 2.4 give
						// 0.4; the last note uses 1.
						zoomDiscBg(notes[i + 1].time - notes[i].time);

					} else {
						zoomDiscBg(1f);

						// After the last note it waits 0.5 s, stops the previewer, resets the data
						// and schedules a restart.
						yield return new WaitForSeconds(0.5f);

						// Replay after finished
						SongPreviewer.instance.stopAndDispatchStopEvent();
						previewData.reset();
						StartCoroutine(restartPreview());
						yield break;
					}
				}

				yield return null;
			}
		}

		/// <summary>
		/// Grows the target to maxScale over duration, then shrinks it back to 1 over a quarter of
		/// the note gap clamped to 0.1–0.5 s; a 0.4 s gap gives a 0.1 s shrink. Killing the
		/// target's tweens first stops overlapping pulses from fighting over the scale.
		/// </summary>
		void zoomObject(Transform target, float timeToNextNote, float duration, float maxScale = 1.1f) {
			DOTween.Kill(target);
			
			target.DOScale(maxScale, duration).SetEase(Ease.Linear).OnComplete(() => {
				duration = Mathf.Clamp(0.25f * timeToNextNote, 0.1f, 0.5f);
				target.DOScale(1f, duration).SetEase(Ease.Linear);
			});
		}

		void zoomDiscBg(float timeToNextNote) {
			DOTween.Kill(discZoomingBg);
			DOTween.Kill(buttonPlay);

			// Grow time is half the note gap capped at 0.3 s: a 0.4 s gap grows for 0.2 s, a 1 s
			// gap for 0.3 s.
			float duration = Mathf.Min(0.3f, 0.5f * timeToNextNote);

			zoomObject(discZoomingBg, timeToNextNote, duration, 1.1f);
			zoomObject(buttonPlay, timeToNextNote, duration, 1.1f);

			// The heart-rate icon is found by name and, when present, pulses more strongly (1.25).
			GameObject iconHeartRate = GameObject.Find("IconHeartRate");
			if(iconHeartRate != null) {
				zoomObject(iconHeartRate.transform, timeToNextNote, duration, 1.25f);
			}
		}

		IEnumerator restartPreview() {
			// Restarts after 3 s only if the previewer has no preview loaded. It goes through the
			// click handler, so nothing happens while the songbook is animating.
			yield return new WaitForSeconds(3f);

			if (SongPreviewer.instance.previewData == null) {
				onClickButtonPreview();
			}
		}

		public void onPreviewStop() {
			isPreviewing = false;
			discRotateOverTime.enabled = false;

			if (songData != null && songData.isEncrypted) {
				// Stops every coroutine on this card, including the trackEncryptedSong polling
				// loop.
				StopAllCoroutines();
			}

			if (iconPlaying != null) {
				iconPlaying.SetActive(false);
			}
			if (iconUnplaying != null) {
				iconUnplaying.SetActive(true);
			}
		}

		private void OnDisable() {
			// Disabling the card stops the shared previewer.
			SongPreviewer.instance.stop();
		}

		internal bool isTheSongDownloaded() {
			// A revision of -99 counts as downloaded without any file check. Otherwise both the
			// .bytes data and the .mp3 audio must exist under persistent data, and the saved
			// revision must match, with a missing key read as 0.
			if (songData.revision == -99) {
				return true;
			}

			string fileData = System.IO.Path.Combine(Application.persistentDataPath, songData.file) + ".bytes";
			string fileAudio = System.IO.Path.Combine(Application.persistentDataPath, songData.mp3) + ".mp3";

			if (File.Exists(fileData) && File.Exists(fileAudio) && songData.revision == PlayerPrefs.GetInt("revision_" + songData.file, 0)) {
				return true;
			}

			return false;
		}
	}
}
