/*
 * Plays songs in the theme scene and checks them through the event bus and the scene's objects.
 * From Boot, before the app starts, the class listens to GameEvent, CollectingItemEvent and
 * PlayerJumpingEvent, recording each as a string in events; Dispose stops listening before the app
 * closes. Tests either Boot directly, which on an empty data folder is a first launch straight
 * into the first song, or Launch to reach the song list. HopAt places the ball relative to a
 * platform's perfect point to test hop timing.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuaroNor;
using QuaroNor.UI;
using TapBattle;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    /// <summary>Playing a song: its start, the track, taps, autoplay, the fall, the tutorial.</summary>
    public class PlayTests : Fresh, EventListener<GameEvent>, EventListener<CollectingItemEvent>, EventListener<PlayerJumpingEvent>
    {
        /// <summary>
        /// Entries in arrival order: game events by name, items as "item" plus type, and hops as
        /// "hop" plus whether they were perfect; the asserts match these forms.
        /// </summary>
        readonly List<string> events = new List<string>();
        void EventListener<GameEvent>.OnEvent(GameEvent e) => events.Add(e.EventName);
        void EventListener<CollectingItemEvent>.OnEvent(CollectingItemEvent e) => events.Add("item " + e.itemType);
        void EventListener<PlayerJumpingEvent>.OnEvent(PlayerJumpingEvent e) => events.Add("hop " + e.isPerfect);

        /// <summary>
        /// Listening starts before base.Boot so that events raised while the app starts are
        /// recorded too.
        /// </summary>
        protected override void Boot()
        {
            GameManager.setGameMode(GameManager.MODE_NOMAL);
            this.StartEventListener<GameEvent>();
            this.StartEventListener<CollectingItemEvent>();
            this.StartEventListener<PlayerJumpingEvent>();
            base.Boot();
        }

        /// <summary>
        /// Listeners stop before base.Dispose so that the teardown and any later test's events do
        /// not reach this instance.
        /// </summary>
        public override void Dispose()
        {
            this.StopEventListener<GameEvent>();
            this.StopEventListener<CollectingItemEvent>();
            this.StopEventListener<PlayerJumpingEvent>();
            base.Dispose();
        }

        /// <summary>Puts the ball `offset` from the perfect point of the platform it rolls on, hops, lands; the combo.</summary>
        static int HopAt(float offset)
        {
            GameManager game = Game;
            // The ComboHolder child marks the point on the platform where a hop is perfect.
            Transform perfect = game.transform.Find(game.platformRollingOn.ToString()).Find("ComboHolder");
            // Moving the parent shifts the whole ball rig along z to the offset from that point;
            // for example, +0.29 puts it 0.29 past.
            game.player.transformParent.position = Vector3.forward * (perfect.position.z + offset);
            game.player.MoveLeft();
            // The combo is read right after the hop starts, and the 0.3 s run lets it land so that
            // the next HopAt begins from the new platform.
            int combo = game.comboSoundIndex;
            Engine.Run(0.3f);
            return combo;
        }

        [Fact]
        public void ASongRowOpensItsThemeSceneWithTheTrack()
        {
            Launch();
            SongData song = Object.FindObjectOfType<SongHolder>().songData;
            Run("click SongHolder.onClickButtonPlay");
            Run("wait 3");
            Assert.True(Loaded("TwistTheme1") || Loaded("TwistTheme2"));
            Assert.False(Loaded("Songbook"));
            Assert.Same(song, GameManager.songData);
            // More than ten mapped platforms show that the track was built from the chart.
            Assert.True(Game.platformNoteMapping.Count > 10);
        }

        [Fact]
        public void EachNotePlatformEndsWhereTheBallMeetsItsNoteOneLaneFromTheLast()
        {
            Boot();
            GameManager game = Game;
            var notes = game.mainTrack.notes;
            // The notes must be in time order for the distance check below to hold.
            Assert.True(notes.Zip(notes.Skip(1), (a, b) => a.time < b.time).All(ascending => ascending));
            float End(int id) { Transform p = game.transform.Find(id.ToString()); return p.position.z + p.GetChild(0).localScale.z / 2; }
            // Keeps the platforms mapped to note 1 onward, in id order, and uses the first kept
            // platform as the reference.
            var platforms = game.platformNoteMapping.Where(p => p.Value.noteIndex >= 1 && p.Value.noteIndex < notes.Count).OrderBy(p => p.Key).ToList();
            Assert.True(platforms.Count > 10);
            foreach (var p in platforms)
            {
                // 5 units a second, whatever the speed.
                Assert.Equal(5 * (notes[p.Value.noteIndex].time - notes[platforms[0].Value.noteIndex].time), End(p.Key) - End(platforms[0].Key), 3);
                // Each platform's lane differs by exactly one from that of the platform with the
                // previous id.
                Assert.Equal(1, Mathf.Abs(p.Value.distanceChannel - game.platformNoteMapping[p.Key - 1].distanceChannel));
            }
        }

        /// <summary>A JSON chart that lists its own two checkpoints; a note file that is no MIDI file.</summary>
        [Fact]
        public void AChartKeepsItsTwoCheckpointsAndABrokenNoteFileThrowsItsReason()
        {
            Directory.CreateDirectory(dataDir);
            string chart = Path.Combine(dataDir, "chart.json"), notes = Path.Combine(dataDir, "notes.mid");
            // Three notes ending at 1.5 s give the duration, and the checkPoints must come through
            // as written.
            File.WriteAllText(chart, "{\"tracks\": [{\"notes\": [{\"time\": 0.5}, {\"time\": 1.0}, {\"time\": 1.5}], \"checkPoints\": [1, 2]}]}");
            SongModel.Song song = null;
            // fromFile is a coroutine; stepping it with one frame per MoveNext drives it until the
            // callback has set song.
            IEnumerator load = SongModel.Song.fromFile(chart, s => song = s);
            while (load.MoveNext()) Engine.Frame();
            Assert.Equal(new[] { 1, 2 }, song.tracks[SongModel.Song.mainTrackIndex].checkPoints);
            Assert.Equal(1.5f, song.duration);
            File.WriteAllText(notes, "not a note file");
            // A device file that is not MIDI must raise InvalidDataException.
            Assert.Throws<InvalidDataException>(() => SongModel.Song.fromEncryptedFile(null, new SongData { file = notes, fromDevice = true }));
        }

        [Fact]
        public void ATapStartsTheRunAndATapAtTheNoteHopsToTheNextPlatformAndItsDiamond()
        {
            Boot();
            Run("tap");
            GameManager game = Game;
            Transform perfect = game.transform.Find(game.platformRollingOn.ToString()).Find("ComboHolder");
            // A diamond is placed on platform 5 so the hop has one to collect.
            game.GetComponent<ItemManager>().addNewItemDiamond(game.transform.Find("5").gameObject);
            for (int i = 0; i < 600 && game.player.transform.position.z < perfect.position.z - 0.05f; i++) Engine.Frame();
            Run("tap");
            Run("wait 0.5");
            Assert.Equal(1, game.numCollectedDiamonds);
            Assert.Contains(GameEvent.EVENT_PLAYER_START_RUNNING, events);
            Assert.Equal(5, game.platformRollingOn);
            // A lane n sits at n × 45°; for example, lane -1 gives -45, which becomes 315 to
            // compare with eulerAngles.
            float lane = game.platformNoteMapping[5].distanceChannel * 45f;
            Assert.Equal((lane + 360) % 360, game.player.transformParent.eulerAngles.z, 2);
            // A perfect hop scores 1 plus the combo of 1.
            Assert.Equal(2, game.canvasManager.getPoint());
        }

        [Fact]
        public void ATapOnTheStartPlatformIsAHopFromIt()
        {
            Boot();
            Run("tap");
            Run("wait 1");
            Run("tap");
            // Far from the first note's point: no perfect.
            Assert.Equal(new[] { "hop False" }, events.Where(e => e.StartsWith("hop")));
        }

        [Fact]
        public void AHopIsPerfectOnlyWithinThreeTenthsOfItsPoint()
        {
            Boot();
            Run("tap");
            Run("wait 1");
            // Hops at ±0.29 are perfect, raising the combo to 1 then 2; hops at ±0.31 reset it to
            // 0, and none of them ends the run.
            Assert.Equal(new[] { 1, 2, 0, 0 }, new[] { 0.29f, -0.29f, 0.31f, -0.31f }.Select(HopAt).ToArray());
            Assert.DoesNotContain(GameEvent.EVENT_GAMEOVER, events);
        }

        [Fact]
        public void FirstLaunchPlaysTheFirstSongAndAutoplayTakesItPastTheFinish()
        {
            Boot();
            Assert.False(Loaded("Songbook"));
            // With no PlayerPrefs, the first launch skips the song list and loads the first song
            // that is not the endless row.
            Assert.Equal(SongData.songList.First(s => s.songId != SongData.END_LESS), GameManager.songData);
            Assert.True(Loaded("TwistTheme1") || Loaded("TwistTheme2"));
            Run("tap");
            Run("autoplay on");
            Run("wait 65");
            // All three stars, then the finish line; endless mode (on in RemoteConfig) then runs the song again faster.
            Assert.Equal(3, Game.getCheckpoint());
            Assert.Contains("item 2", events);
            Assert.True(Loaded("Summary"));
        }

        /// <summary>The switch out of the game (the summary's Home) after the in-game sky has faded in.</summary>
        [Fact]
        public void OnTheSecondThemeSwitchingOutOfTheGameBringsBackTheSkyWithoutTheStars()
        {
            Launch();
            // Set before Play so that the theme scene loads with the second theme's sky.
            GameSystem.currentTheme = Themes.Theme2;
            Run("click SongHolder.onClickButtonPlay");
            Run("wait 3");
            GradientController sky = GradientController.instance;
            Assert.False(sky.outgameBackground.gameObject.activeSelf);
            // Called directly, as the summary's Home does.
            sky.switchToColorOutGame();
            Assert.True(sky.outgameBackground.gameObject.activeSelf);
            Assert.False(sky.starEmitter.activeSelf);
        }

        [Fact]
        public void WithoutTapsTheBallFallsAndTheRunEndsOnce()
        {
            Boot();
            Run("tap");
            Run("wait 10");
            Run("tap");
            Run("wait 2");
            // Single: only one game-over is raised, even with the late tap.
            Assert.Single(events, GameEvent.EVENT_GAMEOVER);
            Assert.True(Loaded("Summary"));
        }

        [Fact]
        public void TheFirstSongTeachesItsFirstHopsOnce()
        {
            Boot();
            Run("tap");
            Run("autoplay on");
            Run("wait 2");
            Assert.NotNull(Object.FindObjectOfType<TutorialController>());
            // After 2 s the tutorial is running but not yet recorded as done; by 8 s it is.
            Assert.False(TutorialController.launchedTutorial());
            Run("wait 6");
            Assert.True(TutorialController.launchedTutorial());
        }

        /// <summary>Stops listening when it hears an event, as an object that hides itself does.</summary>
        class Quitter : EventListener<GameEvent>
        {
            /// <summary>
            /// Removes itself from the listeners while the bus is still dispatching this event.
            /// </summary>
            public void OnEvent(GameEvent e) => this.StopEventListener<GameEvent>();
        }

        [Fact]
        public void AListenerThatStopsListeningOnAnEventLeavesTheEventToTheOthers()
        {
            // Quitter registers first, so its removal happens mid-dispatch, and the listener after
            // it must still get the event exactly once.
            new Quitter().StartEventListener<GameEvent>();
            this.StartEventListener<GameEvent>();
            EventManager.TriggerEvent(new GameEvent(GameEvent.EVENT_GAMEOVER));
            Assert.Equal(new[] { GameEvent.EVENT_GAMEOVER }, events);
        }
    }
}
