/*
 * Shared base for song rows that preview a song: a tap toggles preview on and off, with a progress
 * fill and a spinning disc while it plays. The preview data is created once per row and reused, so
 * a stopped preview can pick up its note position again. Each time playback resumes, the song's
 * notes are parsed. For a new, unplayed, encrypted song, a coroutine pulses the "new" icon on each
 * note. A natural end of song stops everything, and the preview restarts two seconds later if
 * nothing else is previewing.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SongModel;
using System.Collections.Generic;

namespace QuaroNor.UI
{
	public abstract class SongHolderGeneral : MonoBehaviour
	{
		public GameObject previewProgress;
		public AutoRotate discRotateOverTime;

		public GameObject iconNew;

		internal SongData songData;
		protected bool isPreviewing = false;

		protected PreviewData previewData;

		protected bool isSeeking = false;

		private Coroutine trackCoroutine;

		public abstract void onClickButtonPlay();

		/// <summary>
		/// Taps are ignored during songbook animations. A second tap stops playback, hides the
		/// preview visuals and ends the note-tracking coroutine.
		/// </summary>
		public void OnClickButtonPreview()
		{
			var songbook = GameObject.FindObjectOfType<Songbook>();
			if (songbook != null && songbook.isAnimating)
			{
				return;
			}

			if (isPreviewing)
			{
				isPreviewing = false;

				SongPreviewer.instance.stop();

				previewProgress.SetActive(false);
				discRotateOverTime.enabled = false;

				if (trackCoroutine != null)
				{
					StopCoroutine(trackCoroutine);
					trackCoroutine = null;
				}
			}
			else
			{
				previewTheSong();
			}
		}

		/// <summary>
		/// The song is loaded first; the preview state and visuals change only inside the load
		/// callback, so `isPreviewing` stays false until loading finishes.
		/// </summary>
		public void previewTheSong(Action callback = null)
		{
			if (isPreviewing)
			{
				return;
			}

			SongHelper.loadSong(songData, delegate
			{
				RubyAnalytics.logEventCount("all_song_preview");
				RubyAnalytics.logEventAction("song_preview", "song_title", songData.title);

				isPreviewing = true;

				// The callbacks are created once and kept with `previewData`, so later previews
				// reuse the same progress and stop handlers.
				if (previewData == null)
				{
					previewData = SongPreviewer.createPreviewData(songData, delegate (float percent)
					{
						onPreviewProgress(percent);
					}, delegate (bool endOfSong)
					{
						onPreviewStop(endOfSong);
					});
				}

				previewData.onResume = trackPlayingNotes;
				SongPreviewer.instance.play(previewData, callback);

				discRotateOverTime.enabled = true;
				previewProgress.SetActive(true);
			});
		}

		/// <summary>
		/// Runs as the preview's resume hook. It parses the song to give the previewer a duration
		/// one second past the song's end. Any failure while parsing is logged to analytics and
		/// shown as an error dialog.
		/// </summary>
		void trackPlayingNotes()
		{
			try
			{
				Song song = Song.fromEncryptedFile(this, songData);
				SongPreviewer.instance.setDuration(song.duration + 1);

				if (songData.isNewSong && !SongHelper.isNewSongPlayed(songData) && songData.isEncrypted && iconNew != null)
				{
					trackCoroutine = StartCoroutine(trackEncryptedSong(song));
				}
			}
			catch
			{
				Debug.Log("====> SongHolderGeneral.trackPlayingNotes");
				RubyAnalytics.logEventLoadSongError(songData);

				DialogUtil.showDialogUnknownError();
			}
		}

		/// <summary>
		/// `playedNoteIndexes[0]` holds the last note already passed. It is stored in
		/// `previewData`, so a resumed preview continues from there instead of from note 0.
		/// </summary>
		IEnumerator trackEncryptedSong(Song song)
		{
			List<Note> notes = song.tracks[Song.mainTrackIndex].notes;

			if (previewData.playedNoteIndexes == null)
			{
				previewData.playedNoteIndexes = new List<int>();
				previewData.playedNoteIndexes.Add(0);
			}

			while (true)
			{
				float playingTime = previewData.time;
				int nextIndex = previewData.playedNoteIndexes[0] + 1;

				if (nextIndex < notes.Count)
				{
					// A note counts as passed 0.1 s after its time, and the index moves by at most
					// one note per frame. Example: with notes at 1.0 s and 1.5 s, index 1 is
					// reached once the preview time is 1.6 s or later.
					if (playingTime >= notes[nextIndex].time + 0.1f)
					{
						previewData.playedNoteIndexes[0] = nextIndex;

						if (nextIndex < notes.Count - 1)
						{
							// No pulse is started for the last note, because there is no following
							// note to time it against.
							zoomIconNew(notes[nextIndex+1].time - notes[nextIndex].time);
						}
					}
				}

				yield return null;
			}
		}

		void zoomIconNew(float timeToNextNote)
		{
			// Killing earlier tweens on the icon stops pulses from stacking when notes come
			// quickly.
			DOTween.Kill(iconNew.transform, false);

			// The grow phase lasts at most 0.3 s and the shrink phase is clamped to 0.1–0.5 s. For
			// a 0.4 s gap that gives 0.2 s and 0.1 s; for a 2 s gap, 0.3 s and 0.5 s.
			float duration = Mathf.Min(0.3f, 0.5f * timeToNextNote);
			iconNew.transform.DOScale(1.1f, duration).SetEase(Ease.Linear)
				.OnComplete(delegate
				{
					duration = Mathf.Clamp(0.25f * timeToNextNote, 0.1f, 0.5f);
					iconNew.transform.DOScale(1f, duration).SetEase(Ease.Linear);
				});
		}

		protected void onSetSongData()
		{
			if (songData.isNewSong && !SongHelper.isNewSongPlayed(songData) && iconNew != null)
			{
				iconNew.SetActive(true);
				discRotateOverTime.gameObject.SetActive(false);
			}
		}

		void onPreviewProgress(float percent)
		{
			// Progress updates are skipped while seeking so the fill is not overwritten.
			if (!isSeeking && previewProgress != null)
			{
				previewProgress.GetComponent<Image>().fillAmount = percent;
			}
		}

		void onPreviewStop(bool endOfSong)
		{
			isPreviewing = false;

			if (discRotateOverTime != null && previewProgress != null)
			{
				discRotateOverTime.enabled = false;
				previewProgress.SetActive(false);
			}

			if (trackCoroutine != null)
			{
				StopCoroutine(trackCoroutine);
				trackCoroutine = null;
			}

			if (endOfSong)
			{
				StartCoroutine(restartPreview());
			}
		}

		IEnumerator restartPreview()
		{
			yield return new WaitForSeconds(2);

			// The preview restarts only if the previewer is idle by then. `OnClickButtonPreview`
			// sees `isPreviewing` as false and so starts a new preview.
			if (SongPreviewer.instance.previewData == null)
			{
				OnClickButtonPreview();
			}
		}
	}
}
