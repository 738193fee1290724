/*
 * Xunit tests that launch the game through the Fresh base class and drive the song list with Run
 * commands, direct handler calls and frame steps, then check row lock state, unlock popups,
 * previews, downloads and the PopupQueue. Launch, LaunchWithStars and ComeBackWithStars build on
 * each other, each adding prefs or steps to the one before. Two pieces of state are shared. The
 * server field is set only by tests that need the backend. PopupQueue is cleared both before each
 * launch and in Dispose, so popups never carry over between tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using QuaroNor;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>The song list: unlocking rows, previews, downloads and the popups after it appears.</summary>
    public class SongListTests : Fresh
    {
        /// <summary>
        /// Stays null in tests that never start the backend, which is why Dispose stops it with a
        /// null-conditional call.
        /// </summary>
        ParseServer.Server server;

        /// <summary>
        /// Either theme scene being loaded is how these tests see that a song actually started.
        /// </summary>
        static bool InTheme => Loaded("TwistTheme1") || Loaded("TwistTheme2");
        /// <summary>The song list's own row of a song (popups have rows too).</summary>
        static SongHolder Row(string title) => Object.FindObjectsOfType<SongHolder>().First(r => r.title.text == title && r.GetComponentInParent<Songbook>() != null);
        /// <summary>
        /// FindObjectOfType returns null when no UnlockedSongScene exists, so reading this without
        /// the popup up throws rather than returning an empty array.
        /// </summary>
        static string[] PopupRows => Object.FindObjectOfType<UnlockedSongScene>().GetComponentsInChildren<SongHolder>().Select(r => r.title.text).ToArray();

        /// <summary>A later launch with today's daily reward, the free-shop intro and the rate question behind, and these
        /// PlayerPrefs.</summary>
        new void Launch(params (string key, object value)[] prefs)
        {
            // Clearing first means nothing queued before this launch can block or reorder the
            // popups the launch brings up.
            PopupQueue.clear();
            // The fixed prefs come first and the caller's follow them, so a caller can pass one of
            // the same keys again.
            base.Launch(new[] { ClaimedToday, ("introduce_free_shop", 1), ("rate_us_asked", 1) }.Concat(prefs).ToArray());
        }

        /// <summary>With 3 stars on the first song, so "stars" rows up to 3 are open.</summary>
        void LaunchWithStars(params (string key, object value)[] prefs) =>
            Launch(prefs.Append(("encrypted/Emotional EDM" + Score.PREFS_NUMSTAR, (object)3)).ToArray());

        /// <summary>Leaves the list for the first song with no stars, comes back with 3 (as the summary does).</summary>
        void ComeBackWithStars()
        {
            // Passing rate_us_asked again with 0 puts the Rate us question back in play, which
            // DismissingAPopupShowsTheNextOne expects after the unlock popup.
            Launch(("rate_us_asked", 0));
            Run("click SongHolder.onClickButtonPlay");
            Run("wait 3");
            // Best stars and the user's total are both set by hand, so the list sees 3 stars on
            // return without a real run.
            Score.saveBestStars("encrypted/Emotional EDM", 3);
            User.main.stars = 3;
            // Reloading the Songbook scene by path is the return to the list; the wait lets it
            // load and queue its popups.
            SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/Songbook");
            Run("wait 3");
        }

        public override void Dispose()
        {
            // Stops the server before the base teardown, while the field still refers to it.
            server?.Stop();
            PopupQueue.clear(); // a popup left open must not hold back the next test's
            // Base teardown runs last, after this class's own cleanup.
            base.Dispose();
        }

        [Fact]
        public void StarsOpenARowThePopupListsItAndItsPlayStartsTheSongAndFreesTheQueue()
        {
            // Returning with 3 stars opens EDM Party, which should appear as the only popup row.
            ComeBackWithStars();
            Assert.True(Row("EDM Party").buttonPlay.activeSelf);
            Assert.Equal(new[] { "EDM Party" }, PopupRows);
            Run("click UnlockedSongHolder.onClickButtonPlay");
            Run("wait 3");
            Assert.True(InTheme);
            Assert.Equal("EDM Party", GameManager.songData.title);
            // A popup enqueued now is shown at once only if the queue is idle, which proves the
            // popup's Play released it.
            bool shown = false;
            PopupQueue.enqueue(new DelegatePopup().delegateShow(onDismiss => shown = true));
            Assert.True(shown);
        }

        [Fact]
        public void TheNewOrderOpensMakeThemMoveAtOneStarAndEdmPartyAtFour()
        {
            // The flag is a public field reached by reflection on the settings object.
            object settings = Backend.Settings;
            FieldInfo newOrder = settings.GetType().GetField("newOrderSongMakeThemMove");
            newOrder.SetValue(settings, true);
            // Reset in finally so later tests see the default order even if the launch throws; the
            // rows were already built during the launch, so the asserts still see the new order.
            try { LaunchWithStars(); }
            finally { newOrder.SetValue(settings, false); }
            // With 3 stars, Make Them Move is open under this order while EDM Party stays locked.
            Assert.True(Row("Make Them Move").buttonPlay.activeSelf);
            Assert.False(Row("EDM Party").buttonPlay.activeSelf);
        }

        [Fact]
        public void DismissingAPopupShowsTheNextOne()
        {
            ComeBackWithStars();
            // No Dialog is loaded yet because the unlock popup is in front of the queued Rate us
            // question.
            Assert.False(Loaded("Dialog"));
            Run("click UnlockedSongScene.onClickButtonClose");
            Run("wait 1");
            Assert.False(Loaded("NewSongUnlocked"));
            Assert.Equal("Rate us", Object.FindObjectOfType<DialogSampleScript>().dialogTitle.text);
        }

        [Fact]
        public void PendingNewSongsFromTheServerListArePresentedAsNewSongs()
        {
            // A server song with isNewSong true should make the popup list it under the new-songs
            // title.
            Launch(("song_list_from_server", "{\"result\":[{\"songId\":\"Night_Drive\",\"title\":\"Night Drive\",\"type\":\"stars\",\"revision\":1," +
                "\"maxDuration\":\"0\",\"isNewSong\":true,\"urlTrack\":\"Night_Drive.mid\",\"urlAudio\":\"Night_Drive.mp3\"}]}"));
            Assert.Equal(new[] { "Night Drive" }, PopupRows);
            Assert.Equal("New songs available!", Object.FindObjectOfType<UnlockedSongScene>().title.text);
        }

        [Fact]
        public void EachUnlockTypeOpensOnItsOwnCondition()
        {
            // Under the prefs_unlocked_by_adsBought pref, rows with id Bought are expected open
            // for every type, while rows with id T follow their own type's rule.
            LaunchWithStars(("prefs_unlocked_by_adsBought", 1));
            Songbook book = Object.FindObjectOfType<Songbook>();
            bool Open(string type, int stars, string id = "T")
            {
                // Each call adds another row to the live list from the Songbook's own prefab, so
                // the rows pile up during the test.
                var row = Object.Instantiate(book.prefabItemSong, book.verticleGroup).GetComponent<SongHolder>();
                row.setSongData(new SongData { songId = id, title = id, type = type, starsToUnlock = stars, file = "encrypted/" + id });
                return row.buttonPlay.activeSelf;
            }
            // 3 stars needed against 3 earned opens; 4 needed stays locked.
            Assert.True(Open("stars", 3));
            Assert.False(Open("stars", 4));
            Assert.True(Open("stars", 4, "Bought"));
            Assert.False(Open("diamonds", 0));
            Assert.True(Open("diamonds", 0, "Bought"));
            Assert.False(Open("ads", 0));
            Assert.True(Open("ads", 0, "Bought"));
        }

        [Fact]
        public void ADiamondsRowOpensTheStoreWhenShortThenIsBoughtAfterTheStoreClosesAndPlays()
        {
            server = Backend.StartServer();
            Launch(("user_diamonds", 30));
            // The command picks a row by its index in the FindObjectsOfType array, so the index of
            // Pixel Rain's row is computed from that same array.
            Run("click SongHolder[" + Array.IndexOf(Object.FindObjectsOfType<SongHolder>(), Row("Pixel Rain")) + "].onBtnUnlockClick");
            Run("wait 1");
            Assert.True(Loaded("DiamondStore"));
            // Raising the balance stands for a purchase made while the store is open.
            User.main.diamonds = 130; // bought in the store
            Run("click DialogDiamondStoreScript.onClickButtonClose");
            Run("wait 4");
            // Going from 130 to 30 means 100 diamonds were charged once the store closed.
            Assert.Equal(30, User.main.diamonds);
            Assert.True(SongHelper.isUnlockedByDiamond("Pixel_Rain"));
            Assert.True(InTheme);
            Assert.Equal("Pixel Rain", GameManager.songData.title);
        }

        [Fact]
        public void TheUnlockDialogShowsAndChargesTheSongsOwnPrice()
        {
            Launch(("user_diamonds", 100), ("song_list_from_server", "{\"result\":[{\"songId\":\"Night_Drive\",\"title\":\"Night Drive\",\"type\":\"stars\"," +
                "\"star1\":2,\"price\":30,\"revision\":1,\"maxDuration\":\"0\",\"urlTrack\":\"Night_Drive.mid\",\"urlAudio\":\"Night_Drive.mp3\"}]}"));
            // Calls the handler directly on the row, since Row already picks the song list's own
            // row.
            Row("Night Drive").onBtnUnlockClick();
            Run("wait 1");
            // The price text comes from the server entry's price of 30, not from a fixed value.
            Assert.Equal("-30", Object.FindObjectOfType<DialogUnlockSong>().priceText.text);
            Run("click DialogUnlockSong.unlockSong");
            // 100 minus the price of 30 leaves 70.
            Assert.Equal(70, User.main.diamonds);
        }

        [Fact]
        public void AnAdRowIsUnlockedByTheAdAndShownAsRewarded()
        {
            Launch();
            Row("Epic Dubstep Sport").onBtnWatchClick();
            Run("wait 1");
            Assert.True(SongHelper.isUnlockedByWatchingAds("Epic Dubstep Sport"));
            Assert.True(Row("Epic Dubstep Sport").buttonPlay.activeSelf);
            // The rewarded dialog holds its own row, which should show the same song as open.
            SongHolder shown = Object.FindObjectOfType<DialogSongRewarded>().songHolder;
            Assert.Equal("Epic Dubstep Sport", shown.title.text);
            Assert.True(shown.buttonPlay.activeSelf);
        }

        [Fact]
        public void TheUnlockDialogsAdOpensAStarsRowForThirtyMinutes()
        {
            Launch();
            SongHolder row = Row("EDM Party");
            row.onBtnUnlockClick();
            Run("wait 1");
            Run("click DialogUnlockSong.watchAd");
            Run("wait 1");
            // The countdown text shows only while the 30-minute window is running.
            Assert.True(row.buttonPlay.activeSelf);
            Assert.True(row.textCountdown.gameObject.activeSelf);
            Assert.True(SongHelper.isUnlocked30Mins(row.songData.songId));
            // A row set up near the window's end is open, and its countdown (on the wall clock) locks it when the window ends.
            PlayerPrefs.SetString("30mins_unlocked_" + row.songData.songId, DateTime.Now.AddMinutes(-30).AddSeconds(1).ToString());
            Songbook book = Object.FindObjectOfType<Songbook>();
            SongHolder again = Object.Instantiate(book.prefabItemSong, book.verticleGroup).GetComponent<SongHolder>();
            again.setSongData(row.songData);
            Assert.True(again.buttonPlay.activeSelf);
            // A row built by hand is not wired to the Songbook's tick, so it is subscribed here.
            book.onCountdown += again.onCountdown;
            // A real sleep moves the wall clock past the window's end, and the engine wait lets
            // the countdown run.
            System.Threading.Thread.Sleep(1100);
            Run("wait 1.1");
            Assert.False(again.buttonPlay.activeSelf);
            Assert.False(SongHelper.isUnlocked30Mins(row.songData.songId));
        }

        [Fact]
        public void APreviewPlaysFillsItsRingPulsesTheBadgeAndStopsOnASecondTapOrAnotherRow()
        {
            // Marking Emotional EDM as a new song shows its badge, whose pulse the loop measures.
            Launch(("s_new_songs_", "{\"newSongs\":[{\"songId\":\"Emotional EDM\",\"title\":\"Emotional EDM\",\"type\":\"stars\"}]}"));
            SongHolder row = Row("Emotional EDM"), other = Row("EDM Party");
            row.OnClickButtonPreview();
            float maxScale = 0;
            // Over 180 frames the largest badge scale is kept, so a pulse anywhere in the run is
            // caught.
            for (int i = 0; i < 180; i++) { Engine.Frame(); maxScale = Math.Max(maxScale, row.iconNew.transform.localScale.x); }
            AudioSource audio = GameObject.Find("UnityAudio").GetComponent<AudioSource>();
            Assert.True(audio.isPlaying && audio.time > 2.5f);
            // The ring must be part way filled, neither empty nor done.
            Assert.InRange(row.previewProgress.GetComponent<UnityEngine.UI.Image>().fillAmount, 0.01f, 0.99f);
            Assert.True(maxScale > 1.01f);
            row.OnClickButtonPreview();
            Assert.False(audio.isPlaying);
            Assert.False(row.previewProgress.activeSelf);
            // Restarts the preview so that tapping another row is what stops it.
            row.OnClickButtonPreview();
            other.OnClickButtonPreview();
            Assert.False(row.previewProgress.activeSelf);
            // The previewer now holds the other row's song data itself.
            Assert.Same(other.songData, SongPreviewer.instance.previewData.songData);
        }

        [Fact]
        public void AServerSongIsDownloadedWithProgressShownThenSavedAndPlayed()
        {
            server = Backend.StartServer();
            LaunchWithStars();
            Row("Night Drive").onClickButtonPlay();
            // Two frames let the loading screen come up before its title is read.
            Engine.Frame();
            Engine.Frame();
            Assert.Equal("Night Drive", Object.FindObjectOfType<LoadingProgress>().songTitle.text);
            Run("wait 3");
            Assert.True(File.Exists(Path.Combine(dataDir, "encrypted/Night_Drive.bytes")));
            Assert.True(File.Exists(Path.Combine(dataDir, "encrypted/mp3/Night_Drive.mp3")));
            // The stored revision is checked alongside the two saved files.
            Assert.Equal(1, PlayerPrefs.GetInt("revision_encrypted/Night_Drive"));
            Assert.True(InTheme);
            Assert.Equal("Night Drive", GameManager.songData.title);
        }

        [Fact]
        public void ADownloadIsSavedOnlyWhenBothFilesArriveElseTheErrorShows()
        {
            // Both URLs point at the running server: the audio path is expected to fail while the
            // track path resolves.
            server = Backend.StartServer();
            Launch();
            bool played = false;
            // The audio fails first, then the track arrives.
            var song = new SongData { songId = "Half", title = "Half", file = "encrypted/Half", mp3 = "encrypted/mp3/Half", revision = 1,
                urlAudio = server.BaseUrl + "audio/none.mp3", urlTrack = server.BaseUrl + "tracks/Night_Drive.mid" };
            SongHelper.loadSong(song, () => played = true);
            Run("wait 2");
            Assert.False(played);
            // GetInt returns 0 for a key never set, so 0 shows no revision was saved.
            Assert.Equal(0, PlayerPrefs.GetInt("revision_encrypted/Half"));
            Assert.False(Loaded("LoadingSong"));
            Assert.Equal("Error", Object.FindObjectOfType<DialogSampleScript>().dialogTitle.text);
        }

        [Fact]
        public void APopupDismissedAfterTheQueueWasClearedLeavesTheQueuedOnesWaitingInTurn()
        {
            Action dismissOld = null, dismissNew = null;
            int laterShown = 0;
            // Each delegate stores the dismiss callback it is given so the test can call it later.
            PopupQueue.enqueue(new DelegatePopup().delegateShow(onDismiss => dismissOld = onDismiss));
            PopupQueue.clear();
            PopupQueue.enqueue(new DelegatePopup().delegateShow(onDismiss => dismissNew = onDismiss));
            PopupQueue.enqueue(new DelegatePopup().delegateShow(onDismiss => laterShown++));
            // The popup shown before the clear is dismissed first; it must not advance the queue,
            // so the third popup stays hidden.
            dismissOld();
            Assert.Equal(0, laterShown);
            // Dismissing the current popup is what shows the next one.
            dismissNew();
            Assert.Equal(1, laterShown);
        }

        [Fact]
        public void ALockedRowShowsTheDownloadedEnglishPhraseAsItIs()
        {
            // The phrase file is written under dataDir before Launch so the list reads it when it
            // builds its rows.
            Directory.CreateDirectory(Path.Combine(dataDir, "Localization"));
            File.WriteAllText(Path.Combine(dataDir, "Localization", "EN.txt"), "stars_to_unlock = Get {0} stars to unlock\n");
            Launch();
            // The {0} placeholder is filled with the row's 4 stars and the rest of the phrase is
            // kept as written.
            Assert.Equal("Get 4 stars to unlock", Row("Make Them Move").descriptionText.GetComponent<UnityEngine.UI.Text>().text);
        }
    }
}
