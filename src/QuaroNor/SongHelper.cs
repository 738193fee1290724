/*
 * Gets a song's data ready to play. Built-in songs and songs already downloaded at the current
 * revision are ready at once. Otherwise the track and audio files download side by side while an
 * additive loading scene shows progress. The two download callbacks share flags, so the stored
 * callback runs only after both files succeed. A stall timer, restarted whenever the polled audio
 * progress moves, aborts everything after ten seconds. A static hiding flag makes completion
 * handling stop while the dialog closes after an error. Per-song unlock and new-song states live
 * in PlayerPrefs keys suffixed with the song id.
 */
using UnityEngine;
using System.Collections;
using QuaroNor.UI;
using System.IO;
using UnityEngine.SceneManagement;
using Lean.Localization;
using System.Collections.Generic;
using System;

namespace QuaroNor
{
    public class SongHelper
    {
        /// <summary>
        /// Suffixed with a song id; a stored 1 means unlocked, and the diamond unlock reads and
        /// writes the same key.
        /// </summary>
        public const string PREFS_KEY_UNLOCKED_BY_ADS = "prefs_unlocked_by_ads";
        /// <summary>
        /// Suffixed with a song id; 0 means not installed, 1 installed but unplayed, 10 played.
        /// </summary>
        public const string PREFS_NEW_SONG_UNPLAYED = "prefs_new_song_unplayed";
        public const int UNLOCK_BY_ADS_EXPIRED_TIME = 30;

        static void Log(object message)
        {
            Utils.Log("SongHelper", message);
        }

        /// <summary>
        /// Held across the asynchronous downloads; each loadSong that has to download replaces it,
        /// so only the latest request's callback can fire.
        /// </summary>
        private static System.Action downloadCallback = null;

        /// <summary>
        /// Set when a failed pair closes the dialog and cleared by the dialog's close callback;
        /// while set, onDownloadComplete ignores reports.
        /// </summary>
        private static bool hiding = false;

        /// <summary>
        /// Progress seen at the previous poll, compared on each poll to tell whether the download
        /// moved.
        /// </summary>
        private static float lastProgress = 0f;

        /// <summary>
        /// The running stall timer, or null; only one is kept, since each restart stops the
        /// previous one.
        /// </summary>
        private static Coroutine waitCoroutine = null;

        /// <summary>
        /// Calls callback synchronously when the song is built in or cached at its revision;
        /// otherwise it runs later through downloadCallback, and not at all on failure or stall.
        /// </summary>
        public static void loadSong(SongData songData, System.Action callback)
        {
            Log("loadSong: " + songData.file);
            if (songData.revision == SongData.BUILDIN_SONG_REVISION)
            {
                Log("load song local");
                callback();
            }
            else
            {
                // The extension is appended after combining, so the file name itself needs none.
                string pathTrack = Path.Combine(Application.persistentDataPath, songData.file) + ".bytes";
                string pathAudio = Path.Combine(Application.persistentDataPath, songData.mp3) + ".mp3";
                // A song that never finished downloading has no revision key and reads as 0.
                // Example: cached files with stored revision 4 and song revision 5 are downloaded
                // again.
                if (File.Exists(pathTrack) && File.Exists(pathAudio) && songData.revision == PlayerPrefs.GetInt("revision_" + songData.file, 0))
                {
                    Log("load downloaded file");
                    callback();
                }
                else
                {
                    downloadCallback = callback;

                    Log("download file");
                    // Captured by both callbacks, so whichever finishes second sees that the other
                    // has already reported.
                    bool completeFileTrack = false;
                    bool completeFileAudio = false;
                    // A file that failed first keeps the pair failed when the other one succeeds.
                    bool failed = false;

                    // The dialog scene loads in parallel with the downloads, so a fast download
                    // can finish before the dialog exists.
                    GameSystem.instance.StartCoroutine(showDialogDownloadProgress(songData.title));
                    GameSystem.instance.StartCoroutine(DownloadHelper.download(songData.urlAudio, pathAudio, (www) =>
                    {
                        // Only the audio request is polled, so only audio progress arms the stall
                        // timer.
                        GameSystem.instance.StartCoroutine(showLoadingProgress(www));
                    }, (isSuccess) =>
                    {
                        completeFileAudio = true;
                        failed |= !isSuccess;
                        // Example: audio succeeds first, giving (true, track false, audio true),
                        // so the code waits. The track then fails, giving (false, true, true), and
                        // the error dialog is shown.
                        onDownloadComplete(songData, !failed, completeFileTrack, completeFileAudio);
                    }));
                    Log(songData.urlTrack);
                    GameSystem.instance.StartCoroutine(DownloadHelper.download(songData.urlTrack, pathTrack, (isSuccess) =>
                    {
                        completeFileTrack = true;
                        failed |= !isSuccess;
                        onDownloadComplete(songData, !failed, completeFileTrack, completeFileAudio);
                    }));
                }
            }
        }

        private static IEnumerator showDialogDownloadProgress(string songTitle)
        {
            yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/LoadingSong", LoadSceneMode.Additive);
            UnityEngine.Object.FindObjectOfType<LoadingProgress>().setSongTitle(songTitle);
            // If a failure set hiding while the scene was still loading, the dialog that just
            // appeared is closed at once.
            if (hiding && UnityEngine.Object.FindObjectOfType<LoadingProgress>() != null)
                {
                    UnityEngine.Object.FindObjectOfType<LoadingProgress>().closeDialog(() =>
                    {
                        hiding = false;
                    });
                }
        }

        private static void onDownloadComplete(SongData songData, bool isSuccess, bool completeFileTrack, bool completeFileAudio)
        {
            // Drops reports that arrive while the error dialog is closing.
            if (hiding)
                return;
            // Once the audio, the one download the stall timer watches, has reported, success or
            // not, the timer has nothing left to watch.
            if (completeFileAudio && waitCoroutine != null)
            {
                GameSystem.instance.StopCoroutine(waitCoroutine);
                waitCoroutine = null;
            }
            if (isSuccess)
            {
                if (completeFileAudio && completeFileTrack)
                {
                    // The revision is stored only once both files succeed, so loadSong's cache
                    // check can pass on the next call.
                    PlayerPrefs.SetInt("revision_" + songData.file, songData.revision);
                    GameSystem.instance.StartCoroutine(closeDialogWhenShown(() =>
                    {
                        if (downloadCallback != null)
                            downloadCallback();
                    }));
                }
                else
                {
                    Log("wait for another file");
                }
            }
            else
            {
                Log("download track file error");
                // The error dialog waits until both files have reported, so a failing first file
                // produces one dialog, not two.
                if (completeFileAudio && completeFileTrack)
                {
                    hiding = true;
                    if (UnityEngine.Object.FindObjectOfType<LoadingProgress>() != null)
                    {
                        UnityEngine.Object.FindObjectOfType<LoadingProgress>().closeDialog(() =>
                        {
                            hiding = false;
                        });
                    }
                    Debug.Log("====> SongHelper.onDownloadComplete");
                    DialogUtil.showDialogConfirm(Lean.Localization.LeanLocalization.GetTranslationText("error"),Lean.Localization.LeanLocalization.GetTranslationText("network_error_msg"), Lean.Localization.LeanLocalization.GetTranslationText("ok"));
                }
                // Runs on every failure report, including a first failure whose partner is still
                // downloading.
                if(UnityEngine.Object.FindObjectOfType<Songbook>() != null)
                    UnityEngine.Object.FindObjectOfType<Songbook>().isAnimating = false;
            }
        }

        /// <summary>
        /// A quick download can end before the dialog's scene has loaded; the dialog is then
        /// closed, full, once it is there.
        /// </summary>
        private static IEnumerator closeDialogWhenShown(System.Action onClosed)
        {
            while (UnityEngine.Object.FindObjectOfType<LoadingProgress>() == null)
                yield return null;
            UnityEngine.Object.FindObjectOfType<LoadingProgress>().setProgress(1f);
            UnityEngine.Object.FindObjectOfType<LoadingProgress>().closeDialog(onClosed);
        }

        /// <summary>
        /// Polls every 0.1 seconds until the request is done, mirroring progress into the dialog
        /// when it exists.
        /// </summary>
        private static IEnumerator showLoadingProgress(WWW www) {
            // Below any progress, so the first poll arms the stall timer even for a download
            // that never moves.
            lastProgress = -1f;
            while (!www.isDone) {
                if (UnityEngine.Object.FindObjectOfType<LoadingProgress>() != null) {
                    UnityEngine.Object.FindObjectOfType<LoadingProgress>().setProgress(www.progress);
                }
                // Each change restarts the ten-second timer. Example: progress stuck at 0.4 for
                // ten seconds lets the timer fire.
                if (www.progress != lastProgress) {
                    if (waitCoroutine != null) {
                        GameSystem.instance.StopCoroutine(waitCoroutine);
                    }
                    waitCoroutine = GameSystem.instance.StartCoroutine(waitForDownload());
                }
                lastProgress = www.progress;
                yield return new WaitForSeconds(0.1f);
            }
        }

        private static IEnumerator waitForDownload()
        {
            yield return new WaitForSeconds(10);
            // Stops every coroutine on GameSystem, which includes both downloads and this poller,
            // so no completion report follows.
            GameSystem.instance.StopAllCoroutines();
            waitCoroutine = null;
            if (UnityEngine.Object.FindObjectOfType<LoadingProgress>() != null)
            {
                UnityEngine.Object.FindObjectOfType<LoadingProgress>().closeDialog(() =>{
                        hiding = false;
                    });
            }
            // The Play tap that started the download locked the song list; the error frees it.
            if (UnityEngine.Object.FindObjectOfType<Songbook>() != null)
                UnityEngine.Object.FindObjectOfType<Songbook>().isAnimating = false;
            Debug.Log("====> SongHelper.waitForDownload");
            DialogUtil.showDialogConfirm(Lean.Localization.LeanLocalization.GetTranslationText("error"), Lean.Localization.LeanLocalization.GetTranslationText("network_error_msg"), Lean.Localization.LeanLocalization.GetTranslationText("ok"));
        }

        /// <summary>
        /// Stops every coroutine on GameSystem and clears the timer reference, so the next download
        /// starts with none recorded.
        /// </summary>
        public static void cancelDownload() {
            GameSystem.instance.StopAllCoroutines();
            if (waitCoroutine != null) {
                GameSystem.instance.StopCoroutine(waitCoroutine);
                waitCoroutine = null;
            }
        }

        public static bool isUnlockedByWatchingAds(string songId)
        {
            return PlayerPrefs.GetInt(PREFS_KEY_UNLOCKED_BY_ADS+songId, 0) == 1;
        }

        public static void setUnlockedByWatchingAds(string songId)
        {
            PlayerPrefs.SetInt(PREFS_KEY_UNLOCKED_BY_ADS + songId, 1);
            PlayerPrefs.Save();
            // Unlike unlockAdSongsInLocal, this also reports the unlock through ParseClient.
            ParseClient.addUnlockedSong(songId);
        }

        /// <summary>
        /// Diamond unlocks share the ad-unlock key, so either kind unlocks the song for both
        /// checks.
        /// </summary>
        public static bool isUnlockedByDiamond(string songId){
            return isUnlockedByWatchingAds(songId);
        }

        public static void setUnlockedByDiamond(string songId){
            setUnlockedByWatchingAds(songId);
        }

        /// <summary>
        /// Holds the unlock type passed to the most recent logEventSongStart.
        /// </summary>
        public static string currentUnlockedType = "default";

        public static void unlockAdSongsInLocal(List<string> songIds) {
            // A null or empty list writes nothing and skips the save.
            if (songIds != null && songIds.Count > 0) {
                foreach (string songId in songIds) {
                    PlayerPrefs.SetInt(SongHelper.PREFS_KEY_UNLOCKED_BY_ADS + songId, 1);
                }
                PlayerPrefs.Save();
            }
        }

        public static void setUnlocked30Mins(string songId) {
            // Stores the local time as a culture-formatted string, read back with DateTime.Parse.
            PlayerPrefs.SetString("30mins_unlocked_" + songId, DateTime.Now.ToString());
            PlayerPrefs.Save();
        }

        public static bool isUnlocked30Mins(string songId) {
            // A missing key returns the null default, which counts as not unlocked.
            string str = PlayerPrefs.GetString("30mins_unlocked_" + songId, null);
            if (string.IsNullOrEmpty(str)) return false;
            try {
                // Example: stored at 10:00, checked at 10:30 gives 30 minutes, so true; at 10:31
                // it gives false. A string that fails to parse also gives false.
                TimeSpan span = DateTime.Now.Subtract(DateTime.Parse(str));
                return span.TotalMinutes <= 30;
            } catch (Exception) {
                return false;
            }
        }

        public static void setUnplayedForNewSong(SongData songData)
        {
            int iResult = PlayerPrefs.GetInt(PREFS_NEW_SONG_UNPLAYED + songData.songId, 0);
            // Only 1 and 10 are kept, so a played song is never reset to unplayed.
            if (iResult != 10 && iResult != 1)
            {
                PlayerPrefs.SetInt(PREFS_NEW_SONG_UNPLAYED + songData.songId, 1);
                PlayerPrefs.Save();
            }
        }

        public static void setPlayedForNewSong(SongData songData)
        {
            // Only songs flagged new that are in state 1 move to 10; other states stay as they
            // are.
            if (songData.isNewSong && PlayerPrefs.GetInt(PREFS_NEW_SONG_UNPLAYED + songData.songId, 0) == 1)
            {
                PlayerPrefs.SetInt(PREFS_NEW_SONG_UNPLAYED + songData.songId, 10);
                PlayerPrefs.Save();
            }
        }

        public static bool isNewSongPlayed(SongData songData)
        {
            return PlayerPrefs.GetInt(PREFS_NEW_SONG_UNPLAYED + songData.songId, 0) == 10;
        }

        /// <summary>
        /// True for any nonzero state, so both installed-unplayed and played count.
        /// </summary>
        public static bool isNewSongInstalled(SongData songData)
        {
            return PlayerPrefs.GetInt(PREFS_NEW_SONG_UNPLAYED + songData.songId, 0) != 0;
        }

        public static void logEventSongStart(SongData songData, string unlockedType = "default")
        {
            // The sort index is logged as the level, and the current scene name as the location.
            new FirebaseEventBuilder("song_start")
                .addDoubleValue("level", songData.sortIndex)
                .addStringValue("song_id", songData.songId)
                .addStringValue("name", songData.title)
                .addStringValue("unlock", unlockedType)
                .addStringValue("location", GameSystem.currentScene);
            // Kept so later code can read the unlock type of the song that just started.
            currentUnlockedType = unlockedType;
        }
    }

}
