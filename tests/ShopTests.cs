/*
 * Covers the ball shop, the free shop, the diamond store with its free gems, purchases and the
 * rewarded-ad path. The class is its own PurchaseObserver: it records each success or failure in
 * purchases, and Dispose unregisters it. Boot imitates a new process. It closes the app, drops
 * destroyed objects from the event bus's private static subscriber lists, deactivates every ball
 * in the three catalogue lists, resets two static GameManager flags, and only then boots. Helpers
 * find a ball's card by its shown name and press its handlers through indexed "click" commands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QuaroNor;
using QuaroNor.TwistTheBall;
using QuaroNor.UI;
using TapBattle;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>The ball shop, the free shop, the diamond store with its free gems, purchases and the rewarded-ad path.</summary>
    public class ShopTests : Fresh, PurchaseObserver
    {
        readonly List<string> purchases = new List<string>();
        void PurchaseObserver.onPurchaseSuccess(string id) => purchases.Add("paid " + id);
        void PurchaseObserver.onPurchaseFailure(Product p, PurchaseFailureReason r) => purchases.Add("failed " + p.definition.id);
        void PurchaseObserver.onProductInited() { }

        static int Diamonds => User.main.diamonds;
        /// <summary>
        /// Single throws if no card or more than one card shows that name.
        /// </summary>
        static ItemBallSingleScript CardOf(string ball) => Object.FindObjectsOfType<ItemBallSingleScript>().Single(c => c.ballName.text == ball);
        /// <summary>
        /// In these tests a ball is owned when its card shows the select button.
        /// </summary>
        static bool Owned(string ball) => CardOf(ball).btnSelect.activeSelf;
        /// <summary>
        /// The ball model sits two levels under the Player; tests look for named clones there.
        /// </summary>
        static Transform BallModel => Object.FindObjectOfType<Player>().transform.GetChild(0).GetChild(0);

        /// <summary>Taps a button of the named ball's card.</summary>
        static void Card(string ball, string handler)
            => Run($"click ItemBallSingleScript[{Object.FindObjectsOfType<ItemBallSingleScript>().ToList().FindIndex(c => c.ballName.text == ball)}].{handler}");

        public override void Dispose()
        {
            PurchaseListener.unregister(this);
            base.Dispose();
        }

        /// <summary>The app starts (again) on the data folder: a new process holds only the default ball in memory, and no
        /// object an earlier test's engine reset cut off (say, a GameManager) still listens on the event bus.</summary>
        protected override void Boot()
        {
            CloseApp();
            // Reflection reads the bus's private static dictionary, whose values are lists of
            // listeners.
            var bus = (IDictionary)typeof(EventManager).GetField("_subscribersList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            foreach (IList listeners in bus.Values)
                for (int i = listeners.Count - 1; i >= 0; i--)
                    if (listeners[i] is Object o && o == null) listeners.RemoveAt(i);
            foreach (BallData ball in BallHelper.ballList.Concat(BallHelper.ballListNewPrice).Concat(BallHelper.eggList))
                ball.isActive = false;
            GameManager.isPlaying = GameManager.testBall = false;
            base.Boot();
        }

        void OpenShop(int diamonds, params (string key, object value)[] prefs)
        {
            // ClaimedToday keeps the daily reward from opening over the shop. The diamond balance
            // comes next, then any extra preferences.
            Launch(new[] { ClaimedToday, ("user_diamonds", diamonds) }.Concat(prefs).ToArray());
            Run("click Songbook.openShop");
            Run("wait 2");
        }

        /// <summary>The free-gems row: an ad, the native video, then the reward dialog whose close credits the gems.</summary>
        static void ClaimFreeGems()
        {
            Run("click ItemGetDiamondFree.onClickButtonGetDiamondFree");
            Run("wait 1");
            Run("click DialogDiamondRewarded.onClickButtonClose");
            Run("wait 3");
        }

        [Fact]
        public void BuyingSpendsTheDiamondsOwnsTheBallCountsTheAchievementAndOwnershipOutlivesARestart()
        {
            OpenShop(100);
            Card("The Earth", "onClickButtonBuy");
            // The Earth costs 30 here: 100 becomes 70.
            Assert.Equal(70, Diamonds);
            Assert.Equal("70", Object.FindObjectOfType<DiamondUIDirector>().GetComponent<Text>().text);
            Assert.True(Owned("The Earth"));
            Assert.Equal(1, CloudOnce.Achievements.unlock_2_balls_in_total.getLocalLevel());
            // Boot restarts the app in place, so ownership and the balance must come back from
            // stored data.
            Boot();
            Run("click Songbook.openShop");
            Run("wait 2");
            Assert.True(Owned("The Earth"));
            Assert.False(Owned("Candy Ball"));
            Assert.Equal(70, Diamonds);
        }

        [Fact]
        public void BuyingAboveTheBalanceSpendsNothingAndOpensTheStoreWithTheShortfallWhichClosesOnceFreeGemsCoverIt()
        {
            OpenShop(25);
            Card("The Earth", "onClickButtonBuy");
            Run("wait 1");
            Assert.Equal(25, Diamonds);
            Assert.False(Owned("The Earth"));
            // The shortfall is the 30 price minus the 25 held, which is 5.
            Assert.Equal("You need 5 more diamonds", Object.FindObjectOfType<DialogDiamondStoreScript>().requireTitle.GetComponent<Text>().text);
            ClaimFreeGems();
            // One free-gems claim adds 5, which exactly covers the shortfall, and the store closes
            // itself.
            Assert.Equal(30, Diamonds);
            Assert.False(Loaded("DiamondStore"));
            Card("The Earth", "onClickButtonBuy");
            Assert.Equal(0, Diamonds);
            Assert.True(Owned("The Earth"));
        }

        [Fact]
        public void FreeGemsGiveFiveDiamondsAtMostThreeTimesADayAcrossStoreVisits()
        {
            Launch(ClaimedToday);
            for (int i = 0; i < 4; i++)
            {
                Run("click Songbook.onClickButtonBuyMoreDiamond");
                Run("wait 1");
                ClaimFreeGems();
                Run("click DialogDiamondStoreScript.onClickButtonClose");
                Run("wait 2");
            }
            // Four rounds pay only three times: 3 × 5 = 15.
            Assert.Equal(15, Diamonds);
            Assert.Equal("15", Object.FindObjectOfType<DiamondUIDirector>().GetComponent<Text>().text);
            // Moving the stored day back to yesterday, in yyyyMMdd form, reopens the daily limit,
            // so a fifth claim pays again.
            PlayerPrefs.SetString("zjznowtime", DateTime.Today.AddDays(-1).ToString("yyyyMMdd"));
            Run("click Songbook.onClickButtonBuyMoreDiamond");
            Run("wait 1");
            ClaimFreeGems();
            Assert.Equal(20, Diamonds);
        }

        [Fact]
        public void WithTheNewPricesEachFreeGemsClaimOfTheDayPaysTheRisingAmountItShows()
        {
            object settings = Backend.Settings;
            // The Settings object's public newPricing field is switched on through reflection, and
            // the finally block switches it back off for later tests.
            FieldInfo newPricing = settings.GetType().GetField("newPricing");
            newPricing.SetValue(settings, true);
            try
            {
                Launch(ClaimedToday);
                Run("click Songbook.onClickButtonBuyMoreDiamond");
                Run("wait 1");
                ClaimFreeGems();
                Assert.Equal("X10", Object.FindObjectOfType<ItemGetDiamondFree>().value.text);
                ClaimFreeGems();
                // The first claim pays 5, the row then shows X10, and the second claim pays 10,
                // for 15 in all.
                Assert.Equal(15, Diamonds);
            }
            finally { newPricing.SetValue(settings, false); }
        }

        [Fact]
        public void SelectMakesAnOwnedBallTheOneTheNextSongPlays()
        {
            // Storing ball id 1 as owned is what makes The Earth selectable here.
            OpenShop(0, ("prefs_ball_isactive_1", 1));
            Card("The Earth", "onClickButtonSelect");
            Assert.Equal("Current", CardOf("The Earth").btnSelect.GetComponent<Text>().text);
            Assert.Equal("Select", CardOf("Grey Ball").btnSelect.GetComponent<Text>().text);
            Run("click ShopScript.goback");
            Run("wait 2");
            Run("click SongHolder.onClickButtonPlay");
            Run("wait 3");
            Assert.NotNull(BallModel.Find("earth(Clone)"));
        }

        [Fact]
        public void GetFreeShowsOneRewardedVideoWithTheGamePausedThenOwnsTheBallAndShowsIt()
        {
            OpenShop(0);
            float scaleDuringVideo = -1;
            // The handler records the time scale at the moment the reward fires, and the finally
            // block detaches it even if the click throws.
            Action<IronSourcePlacement> watching = p => scaleDuringVideo = Time.timeScale;
            IronSourceEvents.onRewardedVideoAdRewardedEvent += watching;
            try { Card("Green Ball", "onClickButtonGetFree"); }
            finally { IronSourceEvents.onRewardedVideoAdRewardedEvent -= watching; }
            Run("wait 1");
            Assert.Equal(0, scaleDuringVideo);
            Assert.Equal(1, Time.timeScale);
            Assert.True(Owned("Green Ball"));
            // Getting a ball for free does not select it; the current ball stays id 0.
            Assert.Equal(0, BallHelper.getCurrentBallId());
            Assert.Equal("Green Ball", Assert.Single(Object.FindObjectsOfType<DialogBallRewarded>()).ballName.text);
        }

        [Fact]
        public void TryPlaysATestGameWithTheBallThenTheShopOffersItForDiamonds()
        {
            OpenShop(100);
            Card("Candy Ball", "onClickButtonTry");
            Run("wait 3");
            Assert.NotNull(BallModel.Find("candy(Clone)"));
            Run("tap");
            // The loop waits up to 60 seconds for the buy offer after the test game ends.
            for (int i = 0; i < 60 && !Loaded("DialogConfirmBuyBall"); i++) Run("wait 1");
            Assert.False(Loaded("TwistTheme1") || Loaded("TwistTheme2"));
            Assert.Equal("Candy Ball", Object.FindObjectOfType<DialogConfirmBuy>().ballName.text);
            Run("click DialogConfirmBuy.onClickButtonBuy");
            // Buying after the try costs 40: 100 becomes 60.
            Assert.Equal(60, Diamonds);
            Assert.True(Owned("Candy Ball"));
        }

        [Fact]
        public void TheFreeShopListsTheFreeBallsAndTheAdSongsAndUnlocksThemByAd()
        {
            Launch(ClaimedToday);
            Run("click Songbook.openFreeShop");
            Run("wait 2");
            var shop = Object.FindObjectOfType<FreeShop>();
            // Which catalogue is listed depends on the remote new-pricing flag. The free shop
            // shows that list's zero-price balls, except id 0, in catalogue order.
            var balls = RemoteConfig.getInstance().getConfigNewPricing() ? BallHelper.ballListNewPrice : BallHelper.ballList.Concat(BallHelper.eggList).ToList();
            Assert.Equal(balls.Where(b => b.diamondSpent == 0 && b.id != 0).Select(b => b.ballName),
                shop.gridviewBall.GetComponentsInChildren<ItemBallSingleScript>().Select(c => c.ballName.text));
            SongHolder[] songs = shop.verticleGroup.GetComponentsInChildren<SongHolder>();
            Assert.Equal(SongData.songList.Count(s => s.type == "ads"), songs.Count(s => s.songData.type == "ads"));
            Card("Yellow Maze", "onClickButtonGetFree");
            Run("wait 1");
            Assert.True(Owned("Yellow Maze"));
            Run("click DialogBallRewarded.onClickButtonClose");
            Run("wait 1");
            // Watching the first row's ad unlocks that song and opens its reward dialog.
            songs[0].onBtnWatchClick();
            Run("wait 1");
            Assert.True(SongHelper.isUnlockedByWatchingAds(songs[0].songData.songId));
            Assert.True(Loaded("DialogSongRewarded"));
        }

        [Fact]
        public void ARemoveAdsPurchaseEndsUnpaidAndChangesNothingWhileAPaidPackCreditsItsDiamonds()
        {
            OpenShop(10);
            // This build hides the remove-ads row (ShopScript.Start); shown, it sets up the store and sells the item.
            var row = Object.FindObjectOfType<ShopScript>().itemRemoveAds;
            // The row is shown by hand, and the wait lets it set up the store before the purchase.
            row.SetActive(true);
            Run("wait 1");
            PurchaseListener.register(this);
            Run("click ItemRemoveAdsScript.onClickButtonBuy");
            // The remove-ads purchase is reported as a failure, and nothing is unlocked or
            // credited.
            Assert.Equal(new[] { "failed " + IAPManager.AD_FREE_PRODUCT_ID }, purchases);
            Assert.False(IAPManager.isUnlockAds());
            Assert.True(row.GetComponentInChildren<ItemRemoveAdsScript>().buyGroup.activeSelf);
            Assert.Equal(10, Diamonds);
            ItemDiamondData pack = IAPManager.getListItemDiamondData().products[0];
            // Completing the first diamond pack's purchase credits its diamond amount and is
            // recorded as the last purchase.
            UnityPurchasing.CompletePurchaseForTest(pack.productId);
            Assert.Equal(10 + pack.diamond, Diamonds);
            Assert.Equal("paid " + pack.productId, purchases.Last());
        }
    }
}
