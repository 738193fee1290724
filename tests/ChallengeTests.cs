/*
 * Tests the weekly challenge against a ParseServer.Server that each test instance starts and
 * Dispose stops. Tests seed the server through cloud function calls (signup,
 * updateChallengeRecord, EndChallenge) and then launch the game signed in as a seeded user. Player
 * creates a user with a record in challenge 3. Open clears the shared ParseClient send queue,
 * launches with sign-in prefs and taps the song list's challenge button. Assertions then read the
 * ChallengeScene's three song rows, countdown, rank and rewards, or the records the server stores.
 */
using System.Linq;
using System.Reflection;
using Lean.Localization;
using QuaroNor;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    /// <summary>The weekly challenge against the server stand-in: its screen, runs, leaderboard, end and rewards.</summary>
    public class ChallengeTests : Fresh
    {
        /// <summary>
        /// Id of the challenge's first song; the play-count pref key joins challenge id 3 and this
        /// id.
        /// </summary>
        const string Song1 = "Night_Drive";
        /// <summary>
        /// As a field initializer it runs once per test, since xUnit builds a new instance for
        /// each; StartServer points the game's parseURL at this server before any Launch.
        /// </summary>
        readonly ParseServer.Server server = Backend.StartServer();

        /// <summary>
        /// The static challenge data, user and mode outlive the destroyed objects, so they are
        /// reset here after the app has closed.
        /// </summary>
        public override void Dispose()
        {
            server.Stop();
            base.Dispose();
            User.main = null;
            ChallengeScene.challengeData = null;
            GameManager.setGameMode(GameManager.MODE_NOMAL);
        }

        static ChallengeScene Scene => Object.FindObjectOfType<ChallengeScene>();
        /// <summary>
        /// Rows[0] shows score1 and its progress in the tests below; the later rows open only as
        /// completions allow.
        /// </summary>
        static ChallengeSongItem[] Rows => new[] { Scene.itemSongUnfinished1, Scene.itemSongUnfinished2, Scene.itemSongUnfinished3 };

        /// <summary>A player with a record in the running challenge (id 3): score1 and a completion code.</summary>
        string Player(string name, int score, string completion = "-1")
        {
            string uid = server.SignUp(name, "VN", "fb" + name);
            // Only score1 varies here; the leaderboard tests rank players by it.
            server.Call("updateChallengeRecord", "uid", uid, "challengeId", "3", "score1", score.ToString(), "score2", "0", "score3", "0", "completion", completion);
            return uid;
        }

        /// <summary>A later launch, signed in as uid when given, then the song list's challenge entry.</summary>
        void Open(string uid, params (string key, object value)[] prefs)
        {
            // With a uid the launch signs in as that Facebook user; with null the player is not
            // signed in.
            if (uid != null) prefs = prefs.Concat(new (string, object)[] { ("user_uid", uid), ("user_providerId", "Facebook"), ("user_providerUid", "fb" + uid) }).ToArray();
            // Cleared so the scene fetches the challenge again rather than reusing data cached by
            // an earlier launch.
            ChallengeScene.challengeData = null;
            // A request an earlier test left unanswered holds up the queue.
            ((ActionQueue)typeof(ParseClient).GetField("sendingQueue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).clear();
            Launch(prefs);
            Run("click Songbook.onClickButtonChallenge");
            Run("wait 3");
        }

        [Fact]
        public void TheSongListOpensTheChallengeWithItsSongsAndARunningCountdown()
        {
            Open(null);
            Assert.Equal(new[] { "Night Drive", "Sunrise Run", "Pixel Rain" }, Rows.Select(r => r.title.text));
            // At the start only the first song can be played.
            Assert.Equal(new[] { true, false, false }, Rows.Select(r => r.buttonPlay.activeSelf));
            string shown = Scene.remainingValue.text;
            Run("wait 2");
            // The countdown shows minutes and seconds, and two seconds of waiting must change the
            // text, showing that it ticks.
            Assert.Matches(@"^6m : \d+s$", Scene.remainingValue.text);
            Assert.NotEqual(shown, Scene.remainingValue.text);
        }

        [Fact]
        public void WithoutTheServerTheChallengeShowsTheNetworkError()
        {
            // With the server stopped the fetch fails: the scene never loads and a dialog shows
            // the localized network error.
            server.Stop();
            Open(null);
            Assert.False(Loaded("ChallengeScene"));
            Assert.Equal(LeanLocalization.GetTranslationText("network_error_msg"), Object.FindObjectOfType<DialogSampleScript>().dialogBody.text);
        }

        [Fact]
        public void ARunReturnsToTheChallengeAtOnceBelowThreePercentAndPastItFromTheSummarysHomeSendingItsScore()
        {
            string uid = server.SignUp("Ann", "VN", "fbAnn");
            Open(uid);
            Run("click ChallengeSongItem.buttonPlay");
            Run("wait 3");
            Assert.Equal(GameManager.MODE_CHALLENGE, GameManager.getGameMode());
            // Two perfect hops, then none: the ball falls after the second note, 2% into the song.
            Run("tap");
            GameManager game = Game;
            // Each hop waits, for at most 600 frames, until the ball is within 0.05 of the
            // ComboHolder, the perfect point, then taps.
            for (int hop = 0; hop < 2; hop++)
            {
                Run("wait 0.4");
                Transform perfect = game.transform.Find(game.platformRollingOn.ToString()).Find("ComboHolder");
                for (int i = 0; i < 600 && game.player.transform.position.z < perfect.position.z - 0.05f; i++) Engine.Frame();
                Run("tap");
            }
            // Polls for up to 15 s, since the fall and the score upload take a varying time.
            for (int i = 0; i < 15 && !Loaded("ChallengeScene"); i++) Run("wait 1");
            Assert.True(Loaded("ChallengeScene"));
            // Single: the server holds one record, whose score1 must match the row, while a
            // progress of 2% returned straight to the challenge without a summary.
            var record = server.Call("getChallengeRecords", "challengeId", "3").Single();
            Assert.Equal(uid, (string)record["user"]["objectId"]);
            Assert.Equal(Rows[0].textScore.text, ((int)record["score1"]).ToString());
            Assert.Equal("2%", Rows[0].textProgress.text);
            Assert.Equal("1", Scene.textRank.text);
            // The second free play goes past 3 %: the summary, whose Home sends the better score and the completion.
            Run("click ChallengeSongItem.buttonPlay");
            Run("wait 3");
            Run("tap");
            Run("autoplay on");
            // Sixty seconds of autoplay passes 3%, so this run ends in the Summary rather than
            // going straight back.
            Run("wait 60");
            Assert.True(Loaded("Summary"));
            Run("click Summary.onClickButtonHome");
            Run("wait 3");
            Assert.True(Loaded("ChallengeScene"));
            record = server.Call("getChallengeRecords", "challengeId", "3").Single();
            Assert.Equal(Rows[0].textScore.text, ((int)record["score1"]).ToString());
            Assert.Equal("100%", Rows[0].textProgress.text);
        }

        [Fact]
        public void ScoresStayBestsAndACompletionCodeOpensTheNextSongOnly()
        {
            string uid = Player("Ann", 50, "1");
            // A lower score with completion -1 follows 50 with code 1, yet the row still shows 50
            // and song 2 stays open.
            server.Call("updateChallengeRecord", "uid", uid, "challengeId", "3", "score1", "30", "score2", "0", "score3", "0", "completion", "-1");
            Open(uid);
            Assert.Equal("50", Rows[0].textScore.text);
            Assert.True(Rows[1].buttonPlay.activeSelf);
            // Song 3 waits for code 12, song 2's completion.
            Assert.False(Rows[2].buttonPlay.activeSelf);
            Assert.True(Rows[2].textDescription.gameObject.activeSelf);
        }

        [Fact]
        public void AfterTheFreePlaysReplaysGoByAdAndByRisingDiamondPrices()
        {
            string uid = server.SignUp("Ann", "VN", "fbAnn");
            // Four counted plays and 20 diamonds: the row offers a replay at 5 diamonds, leaving
            // 15 once it is paid.
            Open(uid, ("challenge_play_count3" + Song1, 4), ("user_diamonds", 20));
            Assert.True(Rows[0].buttonReplay.activeSelf);
            Assert.Equal("-5", Rows[0].textDiamondPrice.text);
            Run("click ChallengeSongItem.onClickButtonReplayByDiamond");
            Run("wait 3");
            Assert.Equal(15, User.main.diamonds);
            Assert.True(Loaded("TwistTheme1") || Loaded("TwistTheme2"));
            // The fifth play is past the three free ones: an ad's turn.
            Assert.True(ChallengeHelper.canReplayByAds(3, Song1));
        }

        [Fact]
        public void TheLeaderboardShowsTheTopThreeThenRowsWithThePlayersOwn()
        {
            foreach (var (name, score) in new[] { ("Bob", 900), ("Cid", 800), ("Dan", 700), ("Eve", 600) }) Player(name, score);
            // Ann's 650 falls between 700 and 600, so she ranks fourth.
            string uid = Player("Ann", 650);
            Open(uid);
            Assert.Equal("4", Scene.textRank.text);
            Run("click ChallengeScene.onClickButtonLeaderboard");
            Run("wait 2");
            var board = Object.FindObjectOfType<ChallengeLeaderboardScene>();
            Assert.Equal(new[] { "900", "800", "700" }, new[] { board.top1, board.top2, board.top3 }.Select(t => t.textScore.text));
            var rows = Object.FindObjectsOfType<ChallengeLeaderboardItem>();
            // Below the top three, only her own focused row at 4 and the next at 5 are shown; the
            // expected pair also relies on the order FindObjectsOfType returns.
            Assert.Equal(new[] { "4 650 True", "5 600 False" }, rows.Select(r => r.textRank.text + " " + r.textScore.text + " " + r.focusBg.activeSelf));
        }

        [Fact]
        public void WhenTheCountdownReachesZeroTheEndedChallengeShows()
        {
            string uid = Player("Ann", 10);
            Open(uid);
            // The season ends after the scene has loaded, so the shown data still reads as current
            // until the countdown expires.
            server.EndChallenge();
            // As if the screen had been drawn 3 s before the season's end.
            ChallengeHelper.cacheRemainingTimeSeconds(3);
            Scene.updateUI();
            Run("wait 1");
            Assert.StartsWith("0m : ", Scene.remainingValue.text);
            Assert.False(Rows[0].buttonPlay.activeSelf);
            // Once the countdown has run out the scene has the ended season: the finished label
            // and the claim UI.
            Run("wait 5");
            Assert.False(ChallengeScene.challengeData.isCurrent);
            Assert.Equal(LeanLocalization.GetTranslationText("challenge_finished_at"), Scene.remainingLabel.text);
            Assert.True(Scene.rewardClaimUI.gameObject.activeSelf);
        }

        [Theory]
        [InlineData(3, "Golden Box", 200, 300)]
        [InlineData(11, "x100", 100, 100)]
        public void AnEndedChallengePaysTheRankTiersRewardOnce(int rank, string tier, int least, int most)
        {
            // Players scoring 999, 998 and so on fill the ranks above Ann's 1; for rank 3, P1 and
            // P2 go above her.
            for (int i = 1; i < rank; i++) Player("P" + i, 1000 - i);
            string uid = Player("Ann", 1);
            server.EndChallenge();
            Open(uid);
            Assert.Equal(rank.ToString(), Scene.textRank.text);
            Assert.Equal(tier, Scene.rewardClaimUI.textValue.text);
            var ended = ChallengeScene.challengeData;
            Run("click ChallengeScene.onClickButtonClaim");
            Run("wait 2");
            // Rank 3 pays 200 to 300 diamonds and rank 11 exactly 100; the dialog's value equals
            // the whole balance, so the balance must have started at 0.
            Assert.InRange(User.main.diamonds, least, most);
            Assert.Equal("+" + User.main.diamonds, Object.FindObjectOfType<DialogDiamondRewarded2>().rewardValue.text);
            // After the claim, the new season's first song can be played.
            Assert.True(Rows[0].buttonPlay.activeSelf);
            // A screen still showing the ended season claims again: the server has it claimed.
            int diamonds = User.main.diamonds;
            // Restoring the ended data makes the screen act as if it still showed the old season.
            ChallengeScene.challengeData = ended;
            Scene.onClickButtonClaim();
            Run("wait 2");
            Assert.Equal(diamonds, User.main.diamonds);
            Assert.Equal("You've already claimed this reward", Object.FindObjectOfType<DialogSampleScript>().dialogBody.text);
        }

        [Fact]
        public void TheGiftBoxAfterAClaimSpinsTheEndedSeasonsTierNotTheNewSeasonsStanding()
        {
            string uid = Player("Ann", 1000);
            server.EndChallenge();
            Open(uid);
            // In the new season (id 4) Ann stands third, a lower tier than her first place in the ended one.
            foreach (var (id, score) in new[] { (server.SignUp("Bo", "VN", "fbBo"), 900), (server.SignUp("Cy", "VN", "fbCy"), 800), (uid, 700) })
                server.Call("updateChallengeRecord", "uid", id, "challengeId", "4", "score1", score.ToString(), "score2", "0", "score3", "0", "completion", "-1");
            Run("click ChallengeScene.onClickButtonClaim");
            Run("wait 2");
            Run("click DialogDiamondRewarded2.onClickButtonClose");
            Run("wait 2");
            var spinner = Object.FindObjectOfType<DialogSpinner>();
            // The private ballClass must be 1, matching Ann's first place in the ended season
            // rather than her third in season 4.
            Assert.Equal(1, typeof(DialogSpinner).GetField("ballClass", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(spinner));
        }

        [Fact]
        public void AChallengeWithFewerTiersThanRewardRowsHidesTheRowsLeft()
        {
            Open(null);
            // Removing the last two of five tiers leaves three, so updateUI must hide the two
            // spare rows, and the last shown tier reads 3+.
            ChallengeScene.challengeData.rewards.RemoveRange(3, 2);
            Scene.updateUI();
            var rows = Scene.challengeRewardUI.listItem.Cast<Transform>().Select(t => t.GetComponent<ChallengeRewardItem>()).ToArray();
            Assert.Equal(new[] { true, true, true, false, false }, rows.Select(r => r.gameObject.activeSelf));
            Assert.Equal("3+", rows[2].rank.text);
        }
    }
}
