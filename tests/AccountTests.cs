using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using QuaroNor;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Sign-in, sign-out and the song leaderboard, against the server stand-in.</summary>
    public class AccountTests : Fresh
    {
        readonly ParseServer.Server server;

        public AccountTests()
        {
            server = Backend.StartServer();
        }

        public override void Dispose()
        {
            server.Stop();
            // After the objects are gone: their OnDisable reads User.main.
            base.Dispose();
            User.main = null;
        }

        /// <summary>
        /// The first entry of songList whose songId is not END_LESS, so the endless mode is never
        /// picked as the test song.
        /// </summary>
        static SongData FirstSong => SongData.songList.First(s => s.songId != SongData.END_LESS);

        protected override void Boot()
        {
            // Statics an earlier test may have left: an unanswered request holding up the server calls, and objects
            // whose OnDisable failed still listening for sign-ins.
            const BindingFlags statics = BindingFlags.NonPublic | BindingFlags.Static;
            ((ActionQueue)typeof(ParseClient).GetField("sendingQueue", statics).GetValue(null)).clear();
            // A field-like event has a private static backing field of the same name, so setting
            // it to null drops every subscriber at once.
            foreach (string e in new[] { "onLoggedIn", "onSongRecordsUpdated" }) typeof(AuthListener).GetField(e, statics).SetValue(null, null);
            base.Boot();
        }

        /// <summary>Signs in with Facebook from the song list, as the song leaderboard's connect button does.</summary>
        static void SignInWithFacebook()
        {
            Run("click SongHolder.onClickButtonLeaderboard");
            Run("wait 2");
            // The connect button belongs to the leaderboard scene that the first click opens, so a
            // wait separates the two clicks.
            Run("click LeaderboardScene.onClickButtonConnect");
            Run("wait 2");
        }

        [Fact]
        public void SigningInANewAccountCreatesItAndGivesTheFirstLoginReward()
        {
            Launch();
            SignInWithFacebook();
            Assert.True(User.isSignedIn());
            Assert.NotEqual("Anonymous", User.main.id);
            Assert.True(FacebookHelper.isLoggedIn());
            Assert.False(Loaded("DialogLogin"));
            Assert.True(Loaded("FirstLoginReward"));
            // Claiming closes the reward scene; the balance afterwards is expected to be exactly
            // 10 diamonds.
            Run("click LoginRewardScene.onClaimReward");
            Run("wait 2");
            Assert.False(Loaded("FirstLoginReward"));
            Assert.Equal(10, User.main.diamonds);
        }

        [Fact]
        public void SigningOutClearsTheAccountAndSigningInAgainRestoresWhatTheServerHolds()
        {
            Launch();
            SongData song = FirstSong;
            BallData ball = BallHelper.ballList.First(b => b.id != BallHelper.DEFAULT_BALL_ID);
            // Progress made before any account exists: 30 diamonds, one non-default ball, a best
            // score of 1234 and 2 stars. The sign-up below sends these, and the second sign-in
            // must bring back exactly these values.
            User.main.diamonds = 30;
            BallHelper.setActiveInLocal(new List<int> { ball.id });
            Score.checkToSaveScore(song.file, 1234);
            Score.saveBestStars(song.file, 2);
            SignInWithFacebook();
            Run("click LoginRewardScene.onClaimReward");
            Run("wait 2");

            // Signing out is called directly rather than through a click; local diamonds, balls
            // and scores must all read as reset afterwards.
            User.main.onSignOut();
            Assert.False(User.isSignedIn());
            Assert.Equal(0, User.main.diamonds);
            Assert.False(ball.isActive);
            Assert.Equal(0, Score.loadBestScore(song.file));

            SignInWithFacebook();
            // The account already exists, so the first-login reward scene is not shown again.
            Assert.False(Loaded("FirstLoginReward"));
            // The diamonds sent at sign-up: the reward after it stayed on this phone.
            Assert.Equal(30, User.main.diamonds);
            Assert.True(ball.isActive);
            Assert.Equal(1234, Score.loadBestScore(song.file));
            Assert.Equal(2, Score.loadBestStars(song.file));
        }

        [Fact]
        public void SigningInOwnsTheAccountsBallsInTheNewPricesCatalogueToo()
        {
            Launch();
            // The account is made on the server beforehand with the same name that the leaderboard
            // test shows for the signed-in player, with ball 104 already bought, so the Facebook
            // sign-in lands on it.
            server.Call("addPurchasedBall", "uid", server.SignUp("Local Test User", "VN", "100000000000001"), "ballId", "104");
            SignInWithFacebook();
            BallData egg = BallHelper.ballListNewPrice.Single(b => b.id == 104);
            try { Assert.True(egg.isActive); }
            finally { egg.isActive = BallHelper.eggList.Single(b => b.id == 104).isActive = false; }
        }

        [Fact]
        public void APlayedRecordReachesTheWorldLeaderboardWithThePlayersRankAndTheBoardIsCached()
        {
            Launch();
            SongData song = FirstSong;
            // Five other players with 900, 100, 700, 600 and 200. With the player's 500 the order
            // is 900, 700, 600, 500, 200, 100: the first three fill the podium and the rows hold
            // ranks 4 to 6.
            foreach (var (name, score) in new[] { ("Ann", "900"), ("Bob", "100"), ("Cid", "700"), ("Dan", "600"), ("Eve", "200") })
                server.Call("updateNewSongRecord", "uid", server.SignUp(name, "VN", "fb" + name), "songId", song.file, "score", score, "stars", "1");
            SignInWithFacebook();
            // The end of a song stores the best and sends it, as the summary does.
            Score.checkToSaveScore(song.file, 500);
            // Stars 2 go with the score; a wait of 1 lets the request reach the server before the
            // board is opened.
            ParseClient.updateNewSongRecord(song.file, 500, 2);
            Run("wait 1");

            // Opens the board from this song's own SongHolder among all of them, not from the
            // first one, then switches to the world tab.
            LeaderboardScene OpenWorldTab()
            {
                Object.FindObjectsOfType<SongHolder>().First(h => h.songData == song).onClickButtonLeaderboard();
                Run("wait 2");
                Run("click LeaderboardScene.onSelectTabWorld");
                Run("wait 1");
                return Object.FindObjectOfType<LeaderboardScene>();
            }
            LeaderboardScene board = OpenWorldTab();
            Assert.Equal(new[] { "900", "700", "600" }, new[] { board.top1, board.top2, board.top3 }.Select(t => t.textScore.text));
            LeaderboardItem[] rows = board.verticalLayout.GetComponentsInChildren<LeaderboardItem>();
            Assert.Equal(new[] { "4 500", "5 200", "6 100" }, rows.Select(r => r.textRank.text + " " + r.textScore.text));
            // The row whose focus background is active is the player's own: rank 4 with 500.
            Assert.Equal("Local Test User", rows.Single(r => r.focusBg.activeSelf).userInfo.displayNameDirector.textObject.text);

            // Within the configured hours the board comes from the phone, without the newer record.
            server.Call("updateNewSongRecord", "uid", server.SignUp("Zed", "VN", "fbZed"), "songId", song.file, "score", "1000", "stars", "3");
            // Going back closes the board, so the second OpenWorldTab builds it anew rather than
            // reusing the open one.
            Run("click LeaderboardScene.onClickButtonBack");
            Run("wait 1");
            Assert.Equal("900", OpenWorldTab().top1.textScore.text);
        }

        [Fact]
        public void APictureThatFailsKeepsTheDefaultUncachedAndACancelledAvatarLetsTheNextOneLoad()
        {
            Launch();
            string png = Path.Combine(dataDir, "picture.png");
            File.WriteAllBytes(png, new Texture2D(4, 4).EncodeToPNG());
            // Both loaders keep static queues, so any request left from earlier code is dropped
            // before this test's loads are queued.
            NetworkAvatar.clearQueue();
            NetworkImage.clearQueue();
            NetworkAvatar Avatar(string url, string name)
            {
                var avatar = new GameObject(name).AddComponent<NetworkAvatar>();
                avatar.load(new AvatarUIData { url = url, folder = "avatars/", filename = name + ".jpg", alternativeImagePath = "avatar_default" });
                return avatar;
            }
            // Cancelled right after it starts. The "next" avatar, queued behind the failing one,
            // must still load and be written to avatars/next.jpg.
            Avatar("file://" + png, "cancelled").cancelLoad();
            NetworkAvatar missing = Avatar(server.BaseUrl + "images/facebook/none", "missing");
            Avatar("file://" + png, "next");
            var flag = new GameObject("Flag").AddComponent<NetworkImage>();
            flag.load(new NetworkImageData(server.BaseUrl + "images/flags/VN.png", "flag_VN.gif"));
            Run("wait 1");
            // A failed avatar shows its alternativeImagePath sprite and writes no file; the failed
            // flag keeps no sprite at all and caches nothing.
            Assert.Equal("avatar_default", missing.GetComponent<Image>().sprite.name);
            Assert.False(File.Exists(Path.Combine(dataDir, "avatars/missing.jpg")));
            Assert.Null(flag.GetComponent<Image>().sprite);
            Assert.False(File.Exists(Path.Combine(dataDir, "flag_VN.gif")));
            Assert.True(File.Exists(Path.Combine(dataDir, "avatars/next.jpg")));
        }

        [Fact]
        public void AnEmptyBoardHidesTheLoadingTextOnTheFriendTabAndOnceTheWorldRequestIsAnswered()
        {
            Launch();
            Run("click SongHolder.onClickButtonLeaderboard");
            Run("wait 2");
            var board = Object.FindObjectOfType<LeaderboardScene>();
            // The world tab shows the loading text until its request is answered; then the friend tab is chosen.
            Run("click LeaderboardScene.onSelectTabWorld");
            Run("click LeaderboardScene.onSelectTabFriend");
            // The friend tab hides the loading text even while the world request is still
            // unanswered.
            Assert.False(board.textLoading.activeSelf);
            Run("wait 1");
            Run("click LeaderboardScene.onSelectTabWorld");
            Assert.False(board.textLoading.activeSelf);
            // Once answered with no records, the world tab shows the "more coming" text instead of
            // the loading text.
            Assert.True(board.textMoreComming.activeSelf);
        }

        [Fact]
        public void SignupCodesTellNewExistingAndRefusedAccountsAndAFailureShowsTheErrorDialog()
        {
            Launch();
            var codes = new List<int>();
            // A button index below 0 means no dialog is expected; otherwise that child of the
            // two-button group is clicked after the first reply.
            void SignUp(int localDiamonds, int button = -1)
            {
                User.main.diamonds = localDiamonds;
                ParseClient.signup(new Dictionary<string, string> { ["displayName"] = "Ann", ["providerId"] = "Facebook", ["providerUid"] = "fbAnn" }, codes.Add);
                Run("wait 1");
                // With local data the player is asked first whether the account's data may replace them: No, Yes.
                if (button >= 0) Object.FindObjectOfType<DialogSampleScript>().group2Buttons.transform.GetChild(button).GetComponent<Button>().onClick.Invoke();
                Run("wait 1");
            }
            SignUp(0);
            User.main.onSignOut();
            SignUp(0);
            SignUp(5, button: 1);
            SignUp(5, button: 0);
            // Six codes from four calls. A new account gives SIGNUP_SUCCESS; signing up again
            // after sign-out gives SIGNIN_SUCCESS. Each call made with local diamonds reports
            // CODE_USER_EXISTED, then a second code set by the button clicked: Yes gives
            // SIGNUP_FAIL_BECAUSE_EMAIL_IS_ALREADY_EXIST and No gives USER_CAN_NOT_MIGRATE.
            Assert.Equal(new[] { SignupResponse.SIGNUP_SUCCESS, SignupResponse.SIGNIN_SUCCESS,
                ParseClient.CODE_USER_EXISTED, SignupResponse.SIGNUP_FAIL_BECAUSE_EMAIL_IS_ALREADY_EXIST,
                ParseClient.CODE_USER_EXISTED, SignupResponse.USER_CAN_NOT_MIGRATE }, codes);

            User.main.onSignOut();
            // With the server stopped the sign-in request fails, and the dialog shown must carry
            // the "Error" title.
            server.Stop();
            SignInWithFacebook();
            Assert.Equal("Error", Object.FindObjectOfType<DialogSampleScript>().dialogTitle.text);
        }

        [Fact]
        public void AnActionThatEndsAfterTheQueueWasClearedLeavesTheQueuedOnesWaitingInTurn()
        {
            // Uses the queue alone, without launching the game. The first action starts at once
            // and hands out its completion callback. Clearing the queue forgets it, so the new
            // action also starts at once. Calling the old callback must not start the third
            // action; only completing the new one does.
            var queue = new ActionQueue();
            System.Action completeOld = null, completeNew = null;
            int laterStarted = 0;
            queue.enqueue(new DelegateAction().delegateStart(onComplete => completeOld = onComplete));
            queue.clear();
            queue.enqueue(new DelegateAction().delegateStart(onComplete => completeNew = onComplete));
            queue.enqueue(new DelegateAction().delegateStart(onComplete => laterStarted++));
            completeOld();
            Assert.Equal(0, laterStarted);
            completeNew();
            Assert.Equal(1, laterStarted);
        }
    }
}
