/*
 * Checks achievements by driving the game through host commands and direct helper calls. It covers
 * a perfect streak unlocked under autoplay that survives a close and a reboot on the same data
 * folder, and a counted achievement reaching its target and reaching the in-process server. It
 * also covers the achievement screen's rows with a claim that pays only once, and the badge count.
 * Each test builds on Fresh, and Boot here resets the static game mode before the app starts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CloudOnce;
using QuaroNor;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Achievements: progress from play, the achievement screen, its claims and the badge.</summary>
    public class AchievementTests : Fresh
    {
        /// <summary>
        /// Reads the count from the first Text under the single AchievementNotification, so the
        /// notification must already be loaded, as it is after Launch.
        /// </summary>
        static string Badge => Object.FindObjectOfType<AchievementNotification>().GetComponentInChildren<Text>().text;

        protected override void Boot()
        {
            // The game mode an earlier test left must not carry over.
            GameManager.setGameMode(GameManager.MODE_NOMAL);
            base.Boot();
        }

        /// <summary>
        /// Single throws unless exactly one loaded row has this title, so a missing or duplicated
        /// row fails rather than picking one.
        /// </summary>
        static AchievementItem Row(string name) => Object.FindObjectsOfType<AchievementItem>().Single(r => r.title.text == name);

        [Fact]
        public void FivePerfectHopsInARowUnlockPerfectionWhichOutlivesARestart()
        {
            Launch();
            Run("click SongHolder.onClickButtonPlay");
            Run("wait 3");
            Run("tap");
            Run("autoplay on");
            Run("wait 10");
            Assert.True(Achievements.get_5_perfects_in_a_row.IsUnlocked);
            // The app closes mid-song (its objects leave the event bus) and starts again on the same data.
            CloseApp();
            // The short wait lets the destruction run before a new app boots on the same dataDir,
            // so the level read next can only come from saved data.
            Run("wait 0.1");
            Host.Program.Boot(dataDir);
            Assert.Equal(1, Achievements.get_5_perfects_in_a_row.getLocalLevel());
        }

        [Fact]
        public void ACountedAchievementFillsUpToItsTargetAndTheServerHearsOfIt()
        {
            var server = Backend.StartServer();
            try
            {
                string uid = server.SignUp("Ann", "VN", "fb1");
                ((ActionQueue)typeof(ParseClient).GetField("sendingQueue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).clear();
                // The send queue was cleared just before this, so a request left by another test
                // cannot hold up this user's sync; the prefs sign the launch in as the server-side
                // user.
                Launch(("user_uid", uid), ("user_providerUid", "fb1"));
                AchievementHelper.increaseAchievementProgress(new Dictionary<string, int> { ["retry_5"] = 3 });
                Assert.False(Achievements.retry_5_times.IsUnlocked);
                // After 3 the achievement is still locked; after 5 it unlocks and its level reads
                // 5, never past the target of 5.
                AchievementHelper.increaseAchievementProgress(new Dictionary<string, int> { ["retry_5"] = 5 });
                // Gives the queued request time to reach the server before the stored record is
                // read back.
                Run("wait 1");
                Assert.Equal(5, Achievements.retry_5_times.getLocalLevel());
                Assert.True(Achievements.retry_5_times.IsUnlocked);
                // The user's stored record comes back from updateUserCountry, and
                // achievements.retry_5.p holds the progress the game sent.
                Assert.Equal(5, (int)server.Call("updateUserCountry", "uid", uid, "country", "VN")["achievements"]["retry_5"]["p"]);
            }
            finally
            {
                // These run even when an assert fails, so the next test neither meets a live
                // server nor starts with this signed-in user.
                server.Stop();
                User.main = null;
            }
        }

        [Fact]
        public void TheScreenShowsEachRowsStateAndAClaimPaysOnceThenBackReturnsToTheSongList()
        {
            Launch();
            AchievementHelper.unlockAchievement("first_song");
            // Makes the first_song row claimable and puts Star Collector II at 3 of 30.
            AchievementHelper.increaseAchievementProgress(new Dictionary<string, int> { ["get_star_30"] = 3 });
            Run("click Songbook.openAchievementScene");
            Run("wait 3");
            Assert.True(Row("Boosters").iconLock.activeSelf);
            Assert.False(Row("Boosters").buttonClaim.activeSelf);
            Assert.Equal("3/30", Row("Star Collector II").buttonLabel.text);
            AchievementItem row = Row("First song completed");
            Assert.Equal("Claim", row.buttonLabel.text);
            int diamonds = User.main.diamonds;
            row.claimReward();
            Run("wait 2");
            // A second claim after the first has paid must change nothing: the balance rises by 10
            // only once.
            row.claimReward();
            Run("wait 2");
            Assert.Equal(diamonds + 10, User.main.diamonds);
            Assert.True(row.claimedIcon.activeSelf);
            Assert.False(row.buttonClaim.activeSelf);
            // Back must unload the achievement scene and leave the Songbook as the current scene.
            Run("back");
            Run("wait 2");
            Assert.False(Loaded("Achievement"));
            Assert.Equal("Songbook", GameSystem.currentScene);
        }

        [Fact]
        public void AnUnlockRefreshesTheBadgeAtOnce()
        {
            Launch();
            // The two daily shares always count.
            Assert.Equal("2", Badge);
            // No wait follows, so the badge must change in the same frame as the unlock.
            AchievementHelper.unlockAchievement("first_song");
            Assert.Equal("3", Badge);
        }
    }
}
