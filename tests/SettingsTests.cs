/*
 * Drives the settings page, the back key, generic dialogs, push notifications and the tuning panel
 * through scripted commands. Restart closes the app and boots it again on the same data, so the
 * tests can check which settings and notifications survive a restart. For that reason the
 * constructor clears static notification state once per test rather than at each Boot. Press turns
 * a fraction into a screen position between a slider's end markers, sends a pointer-down there,
 * and advances one frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaroNor;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>Settings, the back key, generic dialogs, push notifications and the tuning panel.</summary>
    public class SettingsTests : Fresh
    {
        /// <summary>
        /// The page is looked up on every access, so after a restart it finds the new page and not
        /// a destroyed one.
        /// </summary>
        static SettingScene Settings => Object.FindObjectOfType<SettingScene>();

        public SettingsTests()
        {
            // Notifications an earlier test left; here, not at each Boot, since a restart keeps them.
            GameSystem.pendingNotifications.Clear();
            GameSystem.openFromOneSignalNotification = false;
        }

        /// <summary>The app closes and starts again on the same data.</summary>
        void Restart()
        {
            CloseApp();
            Boot();
        }

        static void OpenSettings()
        {
            Run("click Songbook.openSettingScene");
            Run("wait 2");
        }

        /// <summary>Presses a settings slider at a fraction of the way between its ends.</summary>
        static void Press(SettingSlider slider, float at)
        {
            // For example, a press at 0.25 with end markers at x 100 and x 500 lands at x 200, at
            // the handle's height.
            float x = Mathf.Lerp(slider.minPosition.position.x, slider.maxPosition.position.x, at);
            slider.OnPointerDown(new PointerEventData { position = new Vector2(x, slider.handle.position.y) });
            // One engine frame lets the slider apply the press before the caller asserts on it.
            Engine.Frame();
        }

        [Fact]
        public void SoundAndMusicOffAreKeptAndSilenceClicksAndThePreviewAfterARestart()
        {
            Launch(ClaimedToday);
            Assert.True(SongPreviewer.instance.isPreviewing);
            OpenSettings();
            // Both toggles switch their setting off; the sound icon turns inactive at once.
            Run("click SettingScene.toggleSoundfx");
            Run("click SettingScene.toggleMusic");
            Assert.False(Settings.buttonSoundFx.iconActive.activeSelf);
            Run("back");
            Run("wait 2");
            Restart();
            // After the restart the song preview stays silent because music is off.
            Assert.False(SongPreviewer.instance.isPreviewing);
            OpenSettings();
            // Sound effects are off, so the click that opened the page played nothing.
            Assert.False(SoundManager.instance.audioSource.isPlaying);
            Assert.True(Settings.buttonMusic.iconInactive.activeSelf);
            Run("click SettingScene.toggleSoundfx");
            // Turning sound effects back on plays that click and stores 1 under "sound_fx".
            Assert.True(SoundManager.instance.audioSource.isPlaying);
            Assert.Equal(1, PlayerPrefs.GetInt("sound_fx"));
        }

        [Fact]
        public void TheSlidersSetTheLatencyAndTheGraphicLevelWhichLevelZeroRemovesTheStarsAndIsKept()
        {
            Launch(ClaimedToday);
            OpenSettings();
            Assert.Equal("0.30s", Settings.latencyValue.text);
            Press(Settings.sliderLatencySetting, 0.25f);
            // The third argument compares the floats to three decimal places.
            Assert.Equal(0.2f, PlayerPrefs.GetFloat("music_latency"), 3);
            Assert.Equal("0.10s", Settings.latencyValue.text);
            Assert.Equal("High", Settings.graphicValue.text);
            Assert.True(GradientController.instance.starlightGroup.childCount > 0);
            Press(Settings.sliderGraphicSetting, 0.5f);
            Assert.Equal("Medium", Settings.graphicValue.text);
            // At level 0 the star objects are removed, and both the level and the empty star group
            // remain after the restart.
            Press(Settings.sliderGraphicSetting, 0f);
            Assert.Equal(0, GameSystem.graphicLevel);
            Assert.Equal(0, GradientController.instance.starlightGroup.childCount);
            Run("back");
            Run("wait 2");
            Restart();
            Assert.Equal(0, GameSystem.graphicLevel);
            Assert.Equal(0, GradientController.instance.starlightGroup.childCount);
            OpenSettings();
            Assert.Equal("Low", Settings.graphicValue.text);
        }

        [Fact]
        public void CreditsShowAndHideRestoreShowsTheDialogRateOpensTheStoreAndStartKeepsItsGroupsHidden()
        {
            Launch(ClaimedToday);
            OpenSettings();
            Assert.Equal("version " + Application.version, Settings.textVersion.text);
            Assert.False(Settings.transform.Find("Root/Settings/Buttons").gameObject.activeSelf);
            Run("click SettingScene.showCredit");
            Run("wait 2");
            Assert.True(Settings.creditGroup.gameObject.activeSelf);
            Assert.Equal("Credits", Settings.sceneTitle.text);
            Run("back");
            Run("wait 2");
            Assert.False(Settings.creditGroup.gameObject.activeSelf);
            Assert.Equal("Settings", Settings.sceneTitle.text);
            var log = new List<string>();
            // Log output is routed into the list so the store URL can be found. The finally block
            // restores console output even if the click throws.
            Debug.Sink = log.Add;
            try { Run("click SettingScene.rateGame"); }
            finally { Debug.Sink = Console.WriteLine; }
            Assert.Contains("OpenURL " + Constant.STORE_URL, log);
            Run("click SettingScene.restorePurchase");
            Run("wait 1");
            Assert.Equal("Your purchases are restored", Object.FindObjectOfType<DialogSampleScript>().dialogBody.text);
        }

        [Fact]
        public void BackClosesTheTopDialogThenLeavesTheSettingsThenAsksToQuitAndYesQuits()
        {
            Launch(ClaimedToday);
            OpenSettings();
            Run("click SettingScene.restorePurchase");
            Run("wait 1");
            // Back closes only the top dialog and leaves the settings page open.
            Run("back");
            Run("wait 1");
            Assert.False(Loaded("Dialog"));
            Assert.True(Loaded("SettingScene"));
            Run("back");
            Run("wait 2");
            Assert.False(Loaded("SettingScene"));
            Run("back");
            Run("wait 1");
            Assert.Equal("Quit game", Object.FindObjectOfType<DialogSampleScript>().dialogTitle.text);
            // The argument 1 picks the button that confirms quitting, as the QuitRequested
            // assertion shows.
            Run("click DialogSampleScript.group2Buttons 1");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void AConfirmDialogShowsItsTextsCallsBackAndCloses()
        {
            Launch(ClaimedToday);
            var calls = new List<string>();
            // The callbacks are chained onto the dialog, and the expected order is the button's
            // callback first, then the dismissal.
            DialogUtil.showDialogConfirm("Title", "Body", "OK").setOnButton1Click(() => calls.Add("ok")).setOnDismissed(() => calls.Add("dismissed"));
            Run("wait 1");
            var dialog = Object.FindObjectOfType<DialogSampleScript>();
            Assert.Equal(new[] { "Title", "Body", "OK" }, new[] { dialog.dialogTitle.text, dialog.dialogBody.text, dialog.group1Button.GetComponentInChildren<UnityEngine.UI.Text>().text });
            Run("click DialogSampleScript.group1Button");
            Run("wait 1");
            Assert.Equal(new[] { "ok", "dismissed" }, calls);
            Assert.False(Loaded("Dialog"));
        }

        /// <summary>
        /// Each access builds a new dictionary, so the two deliveries get separate payloads.
        /// star_required becomes the song's starsToUnlock.
        /// </summary>
        static Dictionary<string, object> NewSong => new Dictionary<string, object>
        {
            { "type", "song" }, { "song_id", "Pushed_Song" }, { "song_type", "stars" }, { "url_audio", "a.mp3" },
            { "url_track", "a.bytes" }, { "star_required", 5 }, { "song_title", "Pushed Song" },
        };

        [Fact]
        public void ASongNotificationAddsTheSongToTheListOnce()
        {
            Launch(ClaimedToday);
            OneSignal.DeliverNotificationOpened("A new song", NewSong);
            OneSignal.DeliverNotificationOpened("A new song", NewSong);
            // Both deliveries stay pending until a restart handles them.
            Assert.Equal(2, GameSystem.pendingNotifications.Count);
            for (int visit = 0; visit < 2; visit++)
            {
                Restart();
                // Rows are filtered to the Songbook scene, and exactly one pushed-song row must
                // show after each of the two restarts.
                Assert.Single(Object.FindObjectsOfType<SongHolder>(), h => h.songData.songId == "Pushed_Song" && h.gameObject.scene.name == "Songbook");
            }
            Assert.Empty(GameSystem.pendingNotifications);
            SongData song = SongData.songList.Single(s => s.songId == "Pushed_Song");
            Assert.Equal(5, song.starsToUnlock);
            Assert.False(GameSystem.openFromOneSignalNotification);
        }

        [Fact]
        public void AChallengeNotificationOpensTheChallengeOnTheNextVisitOfTheSongList()
        {
            ParseServer.Server server = Backend.StartServer();
            try
            {
                Launch(ClaimedToday);
                // A challenge notification is not added to the pending list. The next song-list
                // visit opens the challenge, and the open-from-notification flag ends up false.
                OneSignal.DeliverNotificationOpened("This week's challenge", new Dictionary<string, object> { { "type", "challenge" } });
                Assert.Empty(GameSystem.pendingNotifications);
                Restart();
                Assert.True(Loaded("ChallengeScene"));
                Assert.False(GameSystem.openFromOneSignalNotification);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheTuningPanelChangesWhatTheRunningGameReadsAndCloseUnloadsIt()
        {
            Launch(ClaimedToday);
            Run("click SongHolder.onClickButtonPlay");
            Run("wait 3");
            // The panel is loaded on top of the running game started by the play click.
            SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/ExpansionSettings", LoadSceneMode.Additive);
            Run("wait 1");
            var panel = Object.FindObjectOfType<ExpansionSettings>();
            var game = Game;
            panel.sliderBallSize.value = 20;
            panel.sliderHeadLength.value = 0.5f;
            panel.sliderTailLength.value = 0.25f;
            panel.toggleJumpEffect.isOn = false;
            // A ball size of 20 shows as a player scale of 1.2.
            Assert.Equal(1.2f, game.player.transform.localScale.x, 3);
            Assert.Equal(new[] { 0.5f, 0.25f }, new[] { game.headLength, game.tailLength });
            Assert.False(GameSystem.instance.jumpEffect);
            panel.onClickButtonClose();
            Run("wait 1");
            Assert.False(Loaded("ExpansionSettings"));
            // Closing the panel unloads it and stores the ball size under "ballSize".
            Assert.Equal(20, PlayerPrefs.GetInt("ballSize"));
        }
    }
}
