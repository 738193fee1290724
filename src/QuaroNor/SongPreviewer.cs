/*
 * Plays short song previews and reports their progress through the callbacks held in a
 * PreviewData. Encrypted previews play audio through SoundManager and end once Update's elapsed
 * time reaches the preview's duration. Other previews move a per-track note index forward against
 * elapsed time and end when no track has a note left to reach. Only one preview is current at a
 * time: play ends the previous one with onStop(false), a natural end calls onStop(true), and pause
 * and resume move the current data to a backup slot and back.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using SongModel;

namespace QuaroNor
{
    public class SongPreviewer : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Start, so it stays null until the first previewer has started.
        /// </summary>
        public static SongPreviewer instance = null;

        internal PreviewData previewData = null;

        /// <summary>
        /// Seconds into the current preview. It is seeded from previewData.time, so playing the
        /// same data again or resuming continues from the stored position.
        /// </summary>
        float elapsedTime;

        /// <summary>
        /// Looked up once in Start. Every encrypted-preview path calls through it, so those calls
        /// need Start to have run.
        /// </summary>
        SoundManager soundManager;

        internal bool isPreviewing = false;

        /// <summary>
        /// Holds a paused preview. Only pause fills it and only resume empties it.
        /// </summary>
        PreviewData backupPreviewData;

        void Start()
        {
            instance = this;
            soundManager = FindObjectOfType<SoundManager>();
        }

        internal static PreviewData createPreviewData(SongData songData, OnPreviewProgress onProgress = null, Action<bool> onStop = null)
        {
            return new PreviewData(songData, onProgress, onStop);
        }

        internal void play(PreviewData previewData, Action callback = null)
        {
            if (this.previewData != null)
            {
                // The old preview's audio is stopped before its listener hears onStop(false), so
                // listeners never see the previous song still playing.
                if (this.previewData.isEncrypted)
                {
                    soundManager.stopMp3();
                }

                //Stop previous preview
                if (this.previewData.onStop != null)
                {
                    this.previewData.onStop(false);
                }
            }
           
            //Play new preview
            this.previewData = previewData;

            if (previewData.onResume != null)
            {
                previewData.onResume();
            }

            // Data fresh from createPreviewData starts at 0. Data that was played before and then
            // stopped with stop() keeps the time it had reached, because only a natural end resets
            // it.
            elapsedTime = previewData.time;
            isPreviewing = true;

            if (previewData.isEncrypted)
            {
                // Only encrypted previews load audio, so the callback is passed on only here and
                // never runs for other previews.
                soundManager.loadSong(previewData.songData, true, previewData.time, callback);
            }
        }

        /// <summary>
        /// Unlike stopAndDispatchStopEvent, this does not call onStop, so listeners are not told
        /// that the preview ended.
        /// </summary>
        internal void stop()
        {
            if (previewData != null && previewData.isEncrypted)
            {
                soundManager.stopMp3();
            }
            isPreviewing = false;
            previewData = null;
        }

        /// <summary>
        /// Only encrypted previews can be paused; for any other preview this does nothing and
        /// Update keeps advancing it.
        /// </summary>
        internal void pause()
        {
            if (previewData != null && previewData.isEncrypted)
            {
                soundManager.pauseMp3();
                isPreviewing = false;
                backupPreviewData = previewData;
                previewData = null;
            }
        }

        internal void resume()
        {
            if (backupPreviewData != null && backupPreviewData.isEncrypted)
            {
                previewData = backupPreviewData;
                backupPreviewData = null;
                isPreviewing = true;
                // previewData.time was written by Update on every frame before the pause, so the
                // elapsed time and the progress pick up where they stopped.
                elapsedTime = previewData.time;
                if (previewData.isEncrypted)
                {
                    soundManager.unPauseMp3();
                }
            }
        }

        internal void stopAndDispatchStopEvent()
        {
            if (previewData != null && previewData.isEncrypted)
            {
                soundManager.stopMp3();
            }
            if (previewData != null && previewData.onStop != null)
            {
                previewData.onStop(false);
            }
            isPreviewing = false;
            previewData = null;
        }

        /// <summary>
        /// For encrypted previews this moves the end point; for all previews it changes the divisor
        /// of the progress value.
        /// </summary>
        public void setDuration(float duration)
        {
            if (previewData != null)
            {
                previewData.duration = duration;
            }
        }

        void Update()
        {
            if (previewData != null)
            {
                elapsedTime += Time.deltaTime;
                // Starts as finished and is cleared by an encrypted preview still under its
                // duration, or by any track that still has a note after its last played one.
                bool isFinished = true;
                if (previewData.isEncrypted)
                {
                    if (elapsedTime < previewData.duration)
                    {
                        isFinished = false;
                    }
                }
                else
                {
                    for (int t = 0; t < previewData.tracks.Count; t++)
                    {
                        List<Note> notes = previewData.tracks[t].notes;
                        // playedNoteIndexes[t] is the last note reached on track t. At most one
                        // note per track advances per frame, so notes due in the same frame are
                        // caught up over the following frames.
                        int noteIndex = previewData.playedNoteIndexes[t] + 1;
                        if (noteIndex < notes.Count)
                        {
                            if (elapsedTime >= notes[noteIndex].time)
                            {
                                previewData.playedNoteIndexes[t] = noteIndex;
                                if (previewData.onNotePlayed != null)
                                {
                                    // Only the main track reports. The value is the gap to the
                                    // next note: notes at 1.0 and 1.5 report 0.5, and the last
                                    // note reports 1.0.
                                    if (t == 0)
                                    {
                                        if (noteIndex < notes.Count - 1)
                                        {
                                            previewData.onNotePlayed(notes[noteIndex + 1].time - notes[noteIndex].time);
                                        }
                                        else
                                        {
                                            previewData.onNotePlayed(1.0f);
                                        }
                                    }
                                }
                            }
                            // A track stays unfinished while a later note exists, even if that
                            // note is not yet due. The preview therefore ends on the first frame
                            // after every track's last note has been reached, and note lengths do
                            // not extend it.
                            isFinished = false;
                        }
                    }
                }
                if (isFinished == true)
                {
                    if (previewData.isEncrypted)
                    {
                        soundManager.stopMp3();
                    }
                    // Clearing time makes the next play of this data start from 0.
                    previewData.reset();
                    if (previewData.onStop != null)
                    {
                        // The final progress of 1.0 is sent only when an onStop listener is also
                        // set.
                        if (previewData.onProgress != null)
                        {
                            previewData.onProgress(1.0f);
                        }
                        previewData.onStop(true);
                    }
                    previewData = null;
                    isPreviewing = false;
                }
                else
                {
                    previewData.time = elapsedTime;
                    if (previewData.onProgress != null)
                    {
                        // Example: with a duration of 30 and a time of 7.5, the progress sent is
                        // 0.25.
                        previewData.onProgress(previewData.time / previewData.duration);
                    }
                }
            }
        }
    }

    /// <summary>
    /// State of one preview: the song source, its timing, per-track progress and the listener
    /// callbacks that SongPreviewer calls.
    /// </summary>
    public class PreviewData
    {
        internal List<Track> tracks = null;
        internal float duration = 0f;
        internal float time = 0f;
        internal List<int> playedNoteIndexes;

        internal bool isEncrypted = false;
        internal SongData songData = null;

        internal OnNotePlayed onNotePlayed = null;
        internal OnPreviewProgress onProgress = null;
        internal Action<bool> onStop = null;
        internal Action onResume = null;

        /// <summary>
        /// Only encrypted songs keep songData, a start time of 0 and a fixed 30-second duration.
        /// Any other song leaves tracks null and the duration at 0 here.
        /// </summary>
        public PreviewData(SongData songData, OnPreviewProgress onProgress, Action<bool> onStop)
        {
            if (songData.isEncrypted)
            {
                isEncrypted = true;
                this.songData = songData;
                time = 0f;
                duration = 30f;
            }
            this.onProgress = onProgress;
            this.onStop = onStop;
        }

        /// <summary>
        /// Removes, in place, every note starting after 30 seconds on each track, then returns and
        /// stores the latest end time among the remaining last notes. Example: a last kept note at
        /// 29.5 with a duration of 1 gives 30.5.
        /// </summary>
        private static float calculateSongDuration(Song song)
        {
            float duration = 0;
            foreach (Track track in song.tracks)
            {
                for (int i = track.notes.Count - 1; i >= 0; i--)
                {
                    if (track.notes[i].time > 30f)
                    {
                        track.notes.RemoveAt(i);
                    }
                }
                if (track.notes.Count > 0)
                {
                    Note lastNote = track.notes[track.notes.Count - 1];
                    if (lastNote.time + lastNote.duration > duration)
                    {
                        duration = lastNote.time + lastNote.duration;
                    }
                }
            }
            song.duration = duration;
            return duration;
        }

        internal void reset()
        {
            time = 0;
            playedNoteIndexes = null;
        }

        /// <summary>
        /// Only stores the listener; Update calls it as main-track notes are reached.
        /// </summary>
        internal void trackPlayingNotes(OnNotePlayed onNotePlayed)
        {
            this.onNotePlayed = onNotePlayed;

            //    This logic was duplicated to Update(), no need to process in here
        }
    }
}
