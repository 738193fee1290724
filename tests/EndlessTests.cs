using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QuaroNor.UI;
using TapBattle;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    /// <summary>Endless mode: the endless row's charts one after another, laps of a song, the row's best score.</summary>
    public class EndlessTests : Fresh, EventListener<CollectingItemEvent>
    {
        int scoreAtFinish = -1;
        void EventListener<CollectingItemEvent>.OnEvent(CollectingItemEvent e) { if (e.itemType == CollectingItemEvent.TYPE_ITEM_COMPLETIONPOINT) scoreAtFinish = Game.canvasManager.getPoint(); }

        /// <summary>A later launch; the row's Play opens the theme scene, a tap starts the run.</summary>
        void PlayRow(string row)
        {
            GameManager.setGameMode(GameManager.MODE_NOMAL);
            this.StartEventListener<CollectingItemEvent>();
            Launch();
            Run("click " + row + ".onClickButtonPlay");
            Run("wait 3");
            Run("tap");
        }

        int tappedOn = -1;

        /// <summary>A frame, or a tap where a player taps on an endless platform (they are not laid out by note time):
        /// once a platform, where a perfect hop starts, half a hop before the far edge of the platform the ball rolls on.</summary>
        void Step(GameManager game)
        {
            Transform platform = game.transform.Find(game.platformRollingOn.ToString());
            if (platform != null && tappedOn != game.platformRollingOn
                && game.player.transform.position.z >= platform.position.z + platform.GetChild(0).localScale.z / 2 - game.player.animationTime * GameManager.gameSpeed / 2)
            {
                tappedOn = game.platformRollingOn;
                Run("tap");
            }
            else Engine.Frame();
        }

        static void WaitForSummary()
        {
            for (int i = 0; i < 120 && !Loaded("Summary"); i++) Engine.Run(1);
            Engine.Run(8);
        }

        public override void Dispose()
        {
            this.StopEventListener<CollectingItemEvent>();
            base.Dispose();
        }

        [Fact]
        public void TheEndlessRowPlaysChartAfterChartEachHalfAUnitFasterWithoutRepeats()
        {
            // A fresh draw (the list is static): every chart once before any comes again.
            typeof(GameManager).GetField("endlessSongData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            PlayRow("SongHolderEndless");
            var speeds = new List<float>();
            var songs = new List<SongModel.Song>();
            GameManager game = Game;
            for (int i = 0; i < 60 * 120 && speeds.Count < 3; i++)
            {
                Step(game);
                if (speeds.LastOrDefault() != GameManager.gameSpeed) speeds.Add(GameManager.gameSpeed);
                if (Game.song != null && !songs.Contains(Game.song)) songs.Add(Game.song);
            }
            Assert.Equal(new[] { 4f, 4.5f, 5f }, speeds);
            // The third chart was loaded before the second ran out; the charts differ in length.
            Assert.Equal(3, songs.Select(s => s.tracks[SongModel.Song.mainTrackIndex].notes.Count).Distinct().Count());
            Assert.True(GameManager.isPlaying);
            Assert.False(Game.canvasManager.transform.Find("CheckPointProgress").gameObject.activeSelf);
        }

        [Fact]
        public void WithEndlessModeOnASongGoesOnIntoALapTwentyPercentFasterAndAContinueKeepsTheLapScore()
        {
            PlayRow("SongHolder");
            Run("autoplay on");
            for (int i = 0; i < 90 && scoreAtFinish < 0; i++) Engine.Run(1);
            var sign = Game.completionPoint.GetComponent<EndlessCheckPoint>();
            Assert.Equal(("ENDLESS MODE", "Speed +20%"), (sign.title.text, sign.subtitle.text));
            Assert.Equal(1, Game.endlessLap);
            Assert.Equal(6, GameManager.gameSpeed, 3);
            // Autoplay keeps lap 0's timing, so the ball falls on lap 1; a continue (where the summary's continue buttons
            // lead) replays lap 1 from the score at the finish line.
            WaitForSummary();
            Assert.True(Game.canvasManager.getPoint() > scoreAtFinish);
            Run("click Summary.continuePlay");
            Run("wait 3");
            Assert.False(Loaded("Summary"));
            Assert.Equal(scoreAtFinish, Game.canvasManager.getPoint());
            Assert.Equal(1, Game.endlessLap);
            Assert.Equal(6, GameManager.gameSpeed, 3);
        }

        [Fact]
        public void AnEndlessRunEndsInTheSummaryAndHomeShowsItsScoreOnTheEndlessRow()
        {
            PlayRow("SongHolderEndless");
            GameManager game = Game;
            for (int i = 0; i < 60 * 8; i++) Step(game);
            WaitForSummary();
            int score = Game.canvasManager.getPoint();
            Assert.True(score > 0);
            Run("click Summary.onClickButtonHome");
            Run("wait 3");
            Assert.True(Loaded("Songbook"));
            Assert.Equal(score.ToString(), Object.FindObjectOfType<SongHolderEndless>().textBestScore.text);
        }
    }
}
