/*
 * Exercises the daily-reward popup, gift boxes, the ball spinner and the gift-box detail page.
 * Each test launches the app with chosen preferences, drives it with scripted "click", "wait" and
 * "back" commands, and then checks which scenes are loaded, the user's diamonds and the stored
 * preferences. Day produces the integer that the tests write into "prefs_claim_daily", so a last
 * claim can be placed any number of days back. Owned reads a ball's active flag from PlayerPrefs.
 * Boot empties the shared popup queue before each start. Dispose deactivates won balls so that the
 * static catalogue does not carry ownership into the next test.
 */
using System;
using System.Linq;
using QuaroNor;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>The daily reward, gift boxes, the spinner and the gift-box page.</summary>
    public class RewardsTests : Fresh
    {
        /// <summary>
        /// Encodes a local date as year*10000 + month*100 + day, so a 7 March date in year Y gives
        /// Y*10000 + 307. AddDays handles month and year boundaries for negative offsets.
        /// </summary>
        static int Day(int offset) { DateTime d = DateTime.Now.AddDays(offset); return d.Year * 10000 + d.Month * 100 + d.Day; }
        /// <summary>
        /// A missing key reads as 0, so a ball counts as owned only when its flag was explicitly
        /// stored as 1.
        /// </summary>
        static bool Owned(BallData ball) => PlayerPrefs.GetInt("prefs_ball_isactive_" + ball.id, 0) == 1;

        protected override void Boot()
        {
            // A popup an earlier test left open must not hold back this one's.
            PopupQueue.clear();
            // The clear runs before base.Boot so the new start begins with an empty queue.
            base.Boot();
        }

        public override void Dispose()
        {
            // The catalogue is static: a ball won here must not stay owned for the next test.
            foreach (BallData ball in BallHelper.getListBallData().Where(b => b.ballClass > 0 && Owned(b))) ball.isActive = false;
            base.Dispose();
        }

        /// <summary>
        /// With default preferences a claim is due, so the popup opens at launch. One claim pays
        /// day one's 10 diamonds, updates the counter label, and leaves only the video claim
        /// counted on the badge.
        /// </summary>
        [Fact]
        public void TheSongListShowsTheDailyRewardAndAClaimPaysDayOneToTheCounter()
        {
            Launch();
            Assert.True(Loaded("DailyReward"));
            Run("click DailyRewardScene.onBtnClick");
            Run("wait 3");
            Assert.False(Loaded("DailyReward"));
            Assert.Equal(10, User.main.diamonds);
            Assert.Equal("10", GameObject.Find("Diamonds").GetComponent<Text>().text);
            // GameObject.Find returns only active objects, so null here means no active object of
            // that name remains once the claim's wait has passed.
            Assert.Null(GameObject.Find("DiamondHolder"));
            // The video claim of the day is still open.
            Assert.Equal("1", Object.FindObjectOfType<DailyRewardNotification>().GetComponentInChildren<Text>().text);
        }

        [Theory]
        [InlineData(0, 0)]  // same day: nothing is due; opened by its button, the claim button only closes
        [InlineData(1, 20)] // next day: day 2
        [InlineData(2, 10)] // two days later: the streak restarts at day 1
        public void TheStreakFollowsTheCalendarDays(int daysAgo, int paid)
        {
            // The last claim is set daysAgo days back with the stored streak value 1. The cases
            // treat this as day 1 already claimed, so a claim one day later pays day 2's 20.
            Launch(("prefs_claim_daily", Day(-daysAgo)), ("prefs_last_daily_reward", 1));
            // The popup opens at launch only when something is due, which is exactly the cases
            // where paid is above zero.
            Assert.Equal(paid > 0, Loaded("DailyReward"));
            if (paid == 0)
            {
                Object.FindObjectOfType<Songbook>().openDailyReward();
                Run("wait 1");
            }
            Run("click DailyRewardScene.onBtnClick");
            Run("wait 3");
            Assert.False(Loaded("DailyReward"));
            Assert.Equal(paid, User.main.diamonds);
        }

        /// <summary>
        /// The launch makes day 4 due, and "back" dismisses the popup unclaimed. The claim date is
        /// then moved to two days back while the app stays open. The popup has to read the date
        /// when it reopens, or it would pay the old streak's next day instead of restarting at day
        /// 1.
        /// </summary>
        [Fact]
        public void OpenedAfterTheStreakBrokeWhileTheAppStayedOpenTheDailyRewardRestartsAtDayOne()
        {
            Launch(("prefs_claim_daily", Day(-1)), ("prefs_last_daily_reward", 3));
            Run("back");
            Run("wait 1");
            // A day later, with the app still open: the last claim is two days back.
            PlayerPrefs.SetInt("prefs_claim_daily", Day(-2));
            Run("click Songbook.openDailyReward");
            Run("wait 1");
            Run("click DailyRewardScene.onBtnClick");
            Run("wait 3");
            Assert.Equal(10, User.main.diamonds);
            Assert.Equal(1, PlayerPrefs.GetInt("prefs_last_daily_reward"));
        }

        [Theory]
        [InlineData(false)] // the video doubles the due day 2
        [InlineData(true)]  // after the day 2 claim, the video gives day 2 once more
        public void TheVideoClaimDoublesADueClaimOrGivesTheDayOnceMoreAfterIt(bool claimFirst)
        {
            Launch(("prefs_claim_daily", Day(-1)), ("prefs_last_daily_reward", 1));
            if (claimFirst)
            {
                Run("click DailyRewardScene.onBtnClick");
                Run("wait 3");
                Object.FindObjectOfType<Songbook>().openDailyReward();
                Run("wait 1");
            }
            Run("click DailyRewardScene.onBtnWatchClick");
            Run("wait 3");
            // Both paths end at 40: either 20 doubled by the video, or 20 from the claim plus 20
            // more from the video.
            Assert.Equal(40, User.main.diamonds);
            Assert.Equal(2, PlayerPrefs.GetInt("prefs_last_daily_reward"));
            Assert.Equal(0, DailyRewardScene.countUnclaimedReward());
        }

        [Fact]
        public void TheBadgeCountsTheClaimAndTheVideoStillOpen()
        {
            // This test does not launch, so with empty preferences both the day's claim and its
            // video count as open.
            Assert.Equal(2, DailyRewardScene.countUnclaimedReward());
            PlayerPrefs.SetInt("prefs_claim_daily", Day(0));
            foreach (int next in new[] { 2, 0 }) // after day 2, and after day 6 (the streak index wraps)
            {
                PlayerPrefs.SetInt("prefs_last_daily_reward", next);
                PlayerPrefs.DeleteKey("PREFS_LAST_DAILY_REWARD_WATCH_VIDEO");
                // With the claim dated today and the video key deleted, only the video claim is
                // still counted.
                Assert.Equal(1, DailyRewardScene.countUnclaimedReward());
                // The count reaches 0 once the video key holds the stored streak value minus one,
                // wrapping modulo 6: 2 gives 1 and 0 gives 5.
                PlayerPrefs.SetInt("PREFS_LAST_DAILY_REWARD_WATCH_VIDEO", (next + 5) % 6);
                Assert.Equal(0, DailyRewardScene.countUnclaimedReward());
            }
        }

        [Fact]
        public void ClosingTheDailyRewardWithoutAClaimLetsTheNextPopupShow()
        {
            Launch();
            bool shown = false;
            // The popup's show callback only records that it ran; it ignores the dismiss callback
            // it receives.
            PopupQueue.enqueue(new DelegatePopup().delegateShow(onDismiss => shown = true));
            Run("back");
            Run("wait 1");
            Assert.False(Loaded("DailyReward"));
            // The queued popup can show only if closing the daily reward without a claim releases
            // the queue.
            Assert.True(shown);
            Assert.Equal(0, User.main.diamonds);
        }

        /// <summary>Back a tenth of a second after it opens, as the song list shows it: the close ends within half a second.</summary>
        [Fact]
        public void ADailyRewardClosedAtOnceStillLetsTheNextPopupShow()
        {
            // ClaimedToday leaves nothing due, so the popup does not open at launch. The test
            // opens it directly the way the song list does, so that "back" lands while it is still
            // opening.
            Launch(ClaimedToday);
            bool shown = false;
            Object.FindObjectOfType<Songbook>().showPopupDailyReward();
            PopupQueue.enqueue(new DelegatePopup().delegateShow(onDismiss => shown = true));
            Run("wait 0.1");
            Run("back");
            Run("wait 1");
            Assert.False(Loaded("DailyReward"));
            Assert.True(shown);
        }

        [Fact]
        public void AGiftBoxOpenedFromItsButtonSpinsOwnsABallAndIsUsedUp()
        {
            // The launch starts with two boxes, so the button label reads "x2".
            Launch(ClaimedToday, ("user_giftboxes", 2));
            var button = Object.FindObjectOfType<GiftBoxButton>();
            Assert.Equal("x2", button.textGiftBox.text);
            for (int left = 1; left >= 0; left--)
            {
                // Only the first pass opens the dialog from the song list. On the second pass the
                // gift box dialog has already come back by itself after the first ball dialog
                // closed.
                if (left == 1) Run("click Songbook.onClickButtonGiftBox");
                Run("wait 1");
                Run("click DialogGiftboxRewarded.onClickActionButton");
                Run("wait 1");
                // Each press of the action button uses up one box before the spin: 2 becomes 1,
                // then 0.
                Assert.Equal(left, User.main.giftboxes);
                // The eight-second wait lets the spin stop and the ball dialog appear; the shown
                // name is then matched back to its catalogue entry.
                Run("wait 8");
                string won = Object.FindObjectOfType<DialogBallRewarded2>().ballName.text;
                Assert.True(Owned(BallHelper.getListBallData().First(ball => ball.ballName == won)));
                Run("click DialogBallRewarded2.onClickButtonClose");
                // While boxes are left, the gift box dialog comes back for the next one.
                Run("wait 1");
                Assert.Equal(left > 0, Loaded("DialogGiftBoxRewarded"));
            }
            // After the last box the label still reads "x1" while the button object is inactive;
            // these are the two values the assertions pin.
            Assert.Equal("x1", button.textGiftBox.text);
            Assert.False(button.gameObject.activeSelf);
        }

        [Theory]
        [InlineData(1)]
        public void TheSpinnerOffersSixBallsOfTheTiersClassAndOwnsTheOneItStopsOn(int tier)
        {
            Launch(ClaimedToday);
            // The spinner scene is loaded on top of the song list, and the short wait lets it
            // finish loading so its DialogSpinner can be found.
            SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/RewardSpinner", LoadSceneMode.Additive);
            Run("wait 0.1");
            var spinner = Object.FindObjectOfType<DialogSpinner>();
            spinner.setData(tier);
            // Each spinner item carries its ball as an untyped value, which is cast back to
            // BallData.
            BallData[] offered = spinner.spinnerItems.Select(item => (BallData)item.data.value).ToArray();
            Assert.Equal(6, offered.Distinct().Count());
            // Tier 1 offers balls of class 2, one above the tier passed to setData.
            Assert.All(offered, ball => Assert.Equal(tier + 1, ball.ballClass));
            Run("wait 8");
            // Single with the Owned predicate works only if no other catalogue ball was owned
            // before the spin.
            BallData won = Assert.Single(BallHelper.getListBallData(), Owned);
            Assert.Contains(won, offered);
            Assert.Equal(won.ballName, Object.FindObjectOfType<DialogBallRewarded2>().ballName.text);
        }

        [Fact]
        public void TheGiftBoxPageShowsTheBoxAndItsClassesBallsAndBackReturns()
        {
            // The challenge page is opened with a local server running. The try/finally stops the
            // server even when an assertion fails.
            ParseServer.Server server = Backend.StartServer();
            try
            {
                Launch(ClaimedToday);
                Run("click Songbook.onClickButtonChallenge");
                Run("wait 3");
                Run("click ChallengeScene.showGiftboxDetails " + GiftBoxDetailScene.CLASS_GOLDEN);
                Run("wait 1");
                var page = Object.FindObjectOfType<GiftBoxDetailScene>();
                Assert.Equal("GOLDEN BOX", page.title.text);
                Assert.Equal("200 - 300", page.diamondReward.text);
                // The golden box lists one row for each catalogue ball of class 2.
                Assert.Equal(BallHelper.getListBallData().Count(ball => ball.ballClass == 2), page.listBalls.childCount);
                Run("back");
                Run("wait 1");
                Assert.False(Loaded("GiftBoxDetailScene"));
                Assert.True(Loaded("ChallengeScene"));
            }
            finally { server.Stop(); }
        }
    }
}
