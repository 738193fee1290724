using QuaroNor;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    /// <summary>The end-of-song screen: rewards, records, stars, Home and the double bonus.</summary>
    public class SummaryTests : Fresh
    {
        GameManager game;
        int diamondsBefore, starsBefore;

        static string SongFile => GameManager.songData.file;

        /// <summary>A later launch; the first song row's Play opens its theme, and a tap starts the run.</summary>
        void StartSong()
        {
            GameManager.setGameMode(GameManager.MODE_NOMAL);
            Launch();
            Run("click SongHolder.onClickButtonPlay");
            Run("wait 3");
            game = Game;
            diamondsBefore = User.main.diamonds;
            starsBefore = User.main.stars;
            Run("tap");
        }

        /// <summary>Runs until the summary is up and its effects have played.</summary>
        static void WaitForSummary()
        {
            for (int i = 0; i < 90 && !Loaded("Summary"); i++) Engine.Run(1);
            Engine.Run(8);
        }

        [Fact]
        public void AFinishedSongCreditsItsRewardKeepsItsRecordAndHomeShowsTheNewStarTotal()
        {
            StartSong();
            Run("autoplay on");
            WaitForSummary();
            Assert.Equal(3, game.getCheckpoint());
            // The diamond it picked up, 2 a star, 6 for combo level 3, 1 for a new best score and 1 for a new star count.
            Assert.Equal((1, 3), (game.numCollectedDiamonds, game.maxComboLevelReached));
            Assert.Equal(diamondsBefore + 15, User.main.diamonds);
            Assert.Equal(game.canvasManager.getPoint(), Score.loadBestScore(SongFile));
            Assert.Equal(3, Score.loadBestStars(SongFile));
            Assert.Equal(starsBefore + 3, User.main.stars);
            Assert.Equal(3, CloudOnce.Achievements.get_3_stars.getLocalLevel());
            Assert.Equal(1, CloudOnce.Achievements.complete_1st_song.getLocalLevel());
            // Restart listed as a result button, as in the scene (the stand-in lists none): the result buttons move out
            // with the leaderboard's, and Home still leaves once, so the next song gets the other theme.
            var summary = Object.FindObjectOfType<QuaroNor.TwistTheBall.Summary>();
            summary.resultButtons.Add(summary.btnRestart.gameObject);
            Themes theme = GameSystem.currentTheme;
            Run("click Summary.onClickButtonHome");
            Run("wait 3");
            Assert.True(Loaded("Songbook"));
            Assert.NotEqual(theme, GameSystem.currentTheme);
            Assert.Equal((starsBefore + 3).ToString(), Object.FindObjectOfType<StarUIDirector>().GetComponentInChildren<UnityEngine.UI.Text>().text);
        }

        /// <summary>A run with 2 stars, 4 diamonds, combo level 2 and 150 points ends in a fall, over stored bests.</summary>
        void EndRunOver(int bestScore, int bestStars)
        {
            StartSong();
            PlayerPrefs.SetInt(Score.PREFS_BEST_SCORE + SongFile, bestScore);
            Score.saveBestStars(SongFile, bestStars);
            game.onGetCheckPointItem(1);
            game.onGetCheckPointItem(2);
            for (int i = 0; i < 4; i++) game.onGetItemDimond();
            game.maxComboLevelReached = 2;
            game.canvasManager.setPoint(150);
            WaitForSummary();
        }

        /// <summary>4 diamonds, 2 a star and 3 for combo level 2; over lower bests, 1 for the new best score and 1 for
        /// the new star count.</summary>
        [Theory]
        [InlineData(100, 1, 13)]
        [InlineData(500, 3, 11)]
        public void TheRewardSumsTheRunAndBestsAreKeptOnlyWhenHigher(int bestScore, int bestStars, int reward)
        {
            EndRunOver(bestScore, bestStars);
            Assert.Equal(diamondsBefore + reward, User.main.diamonds);
            Assert.Equal(Mathf.Max(150, bestScore), Score.loadBestScore(SongFile));
            Assert.Equal(Mathf.Max(2, bestStars), Score.loadBestStars(SongFile));
            Assert.Equal(starsBefore + Mathf.Max(0, 2 - bestStars), User.main.stars);
        }

        [Fact]
        public void DoubleBonusWatchesAnAdThenCreditsTheRewardOnceMoreAndShowsIt()
        {
            EndRunOver(100, 1);
            int afterRun = User.main.diamonds;
            Run("click Summary.btnDoubleBonus");
            Run("wait 1");
            Assert.Equal(afterRun + 13, User.main.diamonds);
            Assert.Equal("+13", Object.FindObjectOfType<DialogDiamondRewarded>().rewardValue.text);
            Run("click DialogDiamondRewarded.onClickButtonClose");
            Run("wait 3");
            Assert.False(Loaded("DialogDiamondRewarded"));
            Assert.Equal(afterRun + 13, User.main.diamonds);
        }
    }
}
