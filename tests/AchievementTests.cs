using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CloudOnce;
using QuaroNor;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Achievements: progress from play, the achievement screen, its claims and the badge.</summary>
    public class AchievementTests : Fresh
    {
        static void Run(string command) => new Host.Commands(TextWriter.Null).Run(command);
        static string Badge => Object.FindObjectOfType<AchievementNotification>().GetComponentInChildren<Text>().text;

        /// <summary>A later launch, with the song list up.</summary>
        void Launch(string prefs = "")
        {
            GameManager.isPlaying = false;
            GameManager.setGameMode(GameManager.MODE_NOMAL);
            User.main = null;
            Directory.CreateDirectory(dataDir);
            File.WriteAllText(Path.Combine(dataDir, "PlayerPrefs.json"), "{\"played_in_the_first_time\":1" + prefs + "}");
            Host.Program.Boot(dataDir);
            Run("wait 5");
        }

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
            foreach (Transform t in Object.FindObjectsOfType<Transform>())
                if (t.parent == null) Object.Destroy(t.gameObject);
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
                Launch(",\"user_uid\":\"" + uid + "\",\"user_providerUid\":\"fb1\"");
                AchievementHelper.increaseAchievementProgress(new Dictionary<string, int> { ["retry_5"] = 3 });
                Assert.False(Achievements.retry_5_times.IsUnlocked);
                AchievementHelper.increaseAchievementProgress(new Dictionary<string, int> { ["retry_5"] = 5 });
                Run("wait 1");
                Assert.Equal(5, Achievements.retry_5_times.getLocalLevel());
                Assert.True(Achievements.retry_5_times.IsUnlocked);
                Assert.Equal(5, (int)server.Call("updateUserCountry", "uid", uid, "country", "VN")["achievements"]["retry_5"]["p"]);
            }
            finally
            {
                server.Stop();
                User.main = null;
            }
        }

        [Fact]
        public void TheScreenShowsEachRowsStateAndAClaimPaysOnceThenBackReturnsToTheSongList()
        {
            Launch();
            AchievementHelper.unlockAchievement("first_song");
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
            row.claimReward();
            Run("wait 2");
            Assert.Equal(diamonds + 10, User.main.diamonds);
            Assert.True(row.claimedIcon.activeSelf);
            Assert.False(row.buttonClaim.activeSelf);
            Run("back");
            Run("wait 2");
            Assert.False(SceneManager.GetSceneByName("Achievement").isLoaded);
            Assert.Equal("Songbook", GameSystem.currentScene);
        }

        [Fact]
        public void AnUnlockRefreshesTheBadgeAtOnce()
        {
            Launch();
            // The two daily shares always count.
            Assert.Equal("2", Badge);
            AchievementHelper.unlockAchievement("first_song");
            Assert.Equal("3", Badge);
        }
    }
}
