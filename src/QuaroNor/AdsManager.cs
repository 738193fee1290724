/*
 * Decides when full-screen interstitial ads may be shown and passes rewarded-video results back to
 * the caller. Callers check checkAllConditionsForIntersitial and then run show or the
 * showInterstitial coroutine, which hands the display to AdsService and stores the close callback.
 * Start subscribes to IronSource ad events: opening an ad pauses time and the song preview, and
 * closing resumes them, records the close time and fires the stored callback. The spacing rules
 * use Time.realtimeSinceStartup timestamps, a static count of games played and delays from
 * RemoteConfig, and a timestamp of 0 means that kind of ad has not been recorded yet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Evvezo.Utils;

namespace QuaroNor
{
    /*
        This is class contains main logic for ad, it contains context for playing an ad.
        Avoid add any logic ad, it should add into AdsService.
    */
    public class AdsManager : MonoBehaviour, Popup
    {
        private AdMobControler adMobControler;
        /// <summary>
        /// Seconds since startup of the last interstitial request or close. At 0,
        /// checkInterstitialCappingTime and needShowInterstitialOnSongbook let an ad through.
        /// </summary>
        private float lastShowInterstitial = 0;
        /// <summary>
        /// Set when a rewarded video is requested and set again when it closes. At 0,
        /// checkRewardVideoAndIntersitialCapping passes.
        /// </summary>
        private float lastShowRewardVideo = 0;
        /// <summary>
        /// Stored by showInterstitial and cleared by InterstitialAdClosedEvent after it has been
        /// invoked.
        /// </summary>
        private Action onInterstitialClose;
        /// <summary>
        /// Only increCounterInterstitial raises this. The first-ad time rule in
        /// checkTimeFirstIntersitital applies only while it is 0.
        /// </summary>
        private int counterInterstitial = 0;
        private string gameId = string.Empty;
        /// <summary>
        /// Set to null after its first call, so each request delivers a reward at most once.
        /// </summary>
        private Action<TypeReward> onRewardVideoFinsh;
        /// <summary>
        /// True between the rewarded-video opened and closed events. callbackRewardedVideo uses it
        /// to decide whether to pay the reward now or wait until the ad closes.
        /// </summary>
        private bool isRewardAdOpenned;
        private Action onRewardAdsClose;
        private string rewardType = string.Empty;

        /// <summary>
        /// Static, so every AdsManager shares one count and the static increasePlayingCounter can
        /// raise it. showInterstitial sets it back to 0.
        /// </summary>
        private static int playingAttempBetweenInterstitial = 0;

        void Log(object message)
        {
            Utils.Log("AdsManager", message);
        }

        void Start()
        {
            // AdsService reports the reward through this callback, separately from the IronSource
            // open and close events below.
            AdsService.callbackRewardedVideo += callbackRewardedVideo;
            IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
            IronSourceEvents.onInterstitialAdOpenedEvent += onInterstitialAdOpenedEvent;
            IronSourceEvents.onRewardedVideoAdOpenedEvent += onRewardedVideoAdOpenedEvent;
            IronSourceEvents.onRewardedVideoAdClosedEvent += onRewardedVideoAdClosedEvent;
            IronSourceEvents.onRewardedVideoAdClickedEvent += onRewardedVideoAdClickedEvent;
            IronSourceEvents.onInterstitialAdClickedEvent += onInterstitialAdClickedEvent;
            IronSourceEvents.onBannerAdLoadedEvent += onBannerAdLoadedEvent;
            IronSourceEvents.onBannerAdClickedEvent += onBannerAdClickedEvent;
        }


        public static bool isRewardedVideoAvailable()
        {

            return IronSource.Agent.isRewardedVideoAvailable();
        }

        /// <summary>
        /// Makes the same availability check as isRewardedVideoAvailable. When no video is ready,
        /// it also shows a localized error dialog before returning false.
        /// </summary>
        public static bool checkRewardVideoIncludeErrorDialog()
        {
            bool isVideoReady = IronSource.Agent.isRewardedVideoAvailable();

            if (!isVideoReady)
            {
                Debug.Log("====> AdsManager.checkRewardVideoIncludeErrorDialog");
                DialogUtil.showDialogConfirm(Lean.Localization.LeanLocalization.GetTranslationText("error"), Lean.Localization.LeanLocalization.GetTranslationText("watch_video_ads_err"), Lean.Localization.LeanLocalization.GetTranslationText("ok"));
            }

            return isVideoReady;

        }

        /// <summary>
        /// Stores the callback and the request time before asking AdsService to play the video. The
        /// reward comes back through callbackRewardedVideo.
        /// </summary>
        public void ShowRewardedVideo(string rewardType, Action<TypeReward> onFinsh)
        {
            this.rewardType = rewardType;
            lastShowRewardVideo = Time.realtimeSinceStartup;
            onRewardVideoFinsh = onFinsh;
            {
                SingletonMono<AdsService>.Instance.ShowRewardedVideoAds(TypeReward.Ruby);
            }
        }

        public void saveShowInterstitialTime()
        {
            lastShowInterstitial = Time.realtimeSinceStartup;
        }

        public float getLastTimeShowInterstitial()
        {
            return lastShowInterstitial;
        }

        public void requestInterstitial()
        {
            IronSource.Agent.loadInterstitial();
        }

        public void increCounterInterstitial()
        {
            counterInterstitial++;
        }

        public static void increasePlayingCounter()
        {
            playingAttempBetweenInterstitial++;
        }

        /// <summary>
        /// Ads unlocked through IAPManager always block the interstitial. Otherwise any one of
        /// three rules allows it: enough games played, the first ad after the startup delay, or
        /// both capping delays elapsed. For example, with a maximum of 3 games and a counter of 3,
        /// it returns true without checking time.
        /// </summary>
        public bool checkAllConditionsForIntersitial()
        {
            if (IAPManager.isUnlockAds())
            {
                Log("Skip interstitial for unlocked ads");
                return false;
            }

            if (IronSource.Agent.isInterstitialReady())
            {
                if (checkMaxGamesBetweenInterstitial())
                    return true;
                if (checkTimeFirstIntersitital())
                    return true;
                if (checkInterstitialCappingTime() && checkRewardVideoAndIntersitialCapping())
                    return true;
            }
            else
            {
                Log("Skip interstitial: not ready");
                // Starts a load so a later check may find the ad ready. This call still returns
                // false.
                requestInterstitial();
            }

            return false;
        }

        public IEnumerator showInterstitial(float timeWait, Action onClose)
        {
            Log("AdsManager:showInterstitial");
            // Waits timeWait seconds before asking AdsService to display the ad. The wait is 0.3
            // seconds when started from show.
            yield return new WaitForSeconds(timeWait);

            SingletonMono<AdsService>.Instance.ShowInterstitialAds();
            // The close callback is stored after the show request. InterstitialAdClosedEvent
            // invokes it and then clears it.
            onInterstitialClose = onClose;

            //Reset everything after show
            lastShowInterstitial = Time.realtimeSinceStartup;
            playingAttempBetweenInterstitial = 0;
        }

        private bool checkTimeFirstIntersitital()
        {
            Log("checkTimeFirstIntersitital:counterInterstitial=" + counterInterstitial);
            if (counterInterstitial == 0)
            {
                // For example, with a configured delay of 60, the first ad is allowed only after
                // more than 60 seconds since startup.
                if (Time.realtimeSinceStartup > RemoteConfig.getInstance().getConfigDelayFirstFullscreenAd())
                    return true;
                Log("not enough time for first intersitital:" + Time.realtimeSinceStartup);
            }
            return false;
        }

        private bool checkRewardVideoAndIntersitialCapping()
        {
            if (lastShowRewardVideo == 0)
                return true;
            Log("checkRewardVideoAndIntersitialCapping: capping=" + (Time.realtimeSinceStartup - lastShowRewardVideo));

            // For example, if a reward video was recorded at 200, the delay is 30 and the time is
            // now 220, then 20 is not greater than 30 and the check fails.
            if (Time.realtimeSinceStartup - lastShowRewardVideo > RemoteConfig.getInstance().getConfigDelayRewardAndFullscreenAd())
                return true;

            Log("not enough time between reward video and intersitial ad");
            return false;
        }

        private bool checkInterstitialCappingTime()
        {
            if (lastShowInterstitial == 0)
                return true;

            Log("checkInterstitialCappingTime: time from lastShowInterstitial=" + (Time.realtimeSinceStartup - lastShowInterstitial));

            float delayBetweenInterstitial = RemoteConfig.getInstance().getConfigDelayBetweenFullscreenAd();
            // For example, with the last show at 100, a delay of 90 and the time now at 150, 50 is
            // not greater than 90, so the check fails and the details are logged below.
            if (Time.realtimeSinceStartup - lastShowInterstitial > delayBetweenInterstitial)
            {
                return true;
            }

            string log = "Skip show interstitial: not enough time";
            log += "; lastShowAds=" + lastShowInterstitial +
                "; realtimeSinceStartup=" + Time.realtimeSinceStartup;

            log += "; TIME_TO_SHOW_INTERSTITIAL_MIN=" +
                delayBetweenInterstitial;
            Log(log);

            return false;
        }

        private bool checkMaxGamesBetweenInterstitial()
        {
            Log("checkMaxGamesBetweenInterstitial: numberPlayingAttemp=" + playingAttempBetweenInterstitial);
            // This is true once the counter reaches the configured count.
            // showInterstitial resets the counter to zero.
            if (playingAttempBetweenInterstitial >= RemoteConfig.getInstance().getConfigMaxGamesBetweenFullscreenAd())
            {
                return true;
            }
            return false;
        }

        private bool needShowInterstitialOnSongbook()
        {
            float delayBetweenInterstitial = RemoteConfig.getInstance().getConfigDelayBetweenFullscreenAd();
            // Applies the same spacing rule as checkInterstitialCappingTime, but without logging.
            if (lastShowInterstitial == 0 || Time.realtimeSinceStartup - lastShowInterstitial > delayBetweenInterstitial)
                return true;
            return false;
        }

        public void show(Action onDismiss)
        {
            Log("xxx adsmanager show");
            // onDismiss becomes onInterstitialClose, so it runs when the interstitial closes,
            // after the game has resumed.
            StartCoroutine(showInterstitial(0.3f, () =>
            {
                onDismiss.Invoke();
            }));

        }


        #region Internal Ironsource Event Callback
        private void callbackRewardedVideo(TypeReward t)
        {
            Log("RewardedVideoAdRewardedEvent: ");
            // When the reward arrives while the video is still open, delivery is deferred to
            // onRewardedVideoAdClosedEvent through onRewardAdsClose. The captured reward t is kept
            // for that later call.
            if (!isRewardAdOpenned)
            {
                if (onRewardVideoFinsh != null)
                {
                    onRewardVideoFinsh(t);
                    onRewardVideoFinsh = null;
                }
            }
            else
            {
                onRewardAdsClose = () =>
                {
                    if (onRewardVideoFinsh != null)
                    {
                        onRewardVideoFinsh(t);
                        onRewardVideoFinsh = null;
                    }
                };
            }
        }

        void pauseGame()
        {
            // A timeScale of 0 stops scaled time while the ad covers the game. resumeGame always
            // restores it to 1, not to any earlier value.
            Time.timeScale = 0;
            SongPreviewer.instance.pause();
        }

        void resumeGame()
        {
            Time.timeScale = 1;
            SongPreviewer.instance.resume();
        }
        private void onRewardedVideoAdClosedEvent()
        {
            isRewardAdOpenned = false;
            Log("onRewardedVideoAdClosedEvent");
            // Marks the close time, so spacing between reward videos and interstitials counts from
            // when the video closed.
            lastShowRewardVideo = Time.realtimeSinceStartup;
            resumeGame();
            // Runs after resumeGame, so a deferred reward is paid with the game already running.
            if (onRewardAdsClose != null)
            {
                onRewardAdsClose();
                onRewardAdsClose = null;
            }
        }

        private void onRewardedVideoAdOpenedEvent()
        {
            isRewardAdOpenned = true;
            // UserProperties keeps these totals. The banner and click handlers below only raise
            // similar counters.
            UserProperties.totalRewardAdViews++;
            pauseGame();
        }

        private void onInterstitialAdOpenedEvent()
        {
            Log("onInterstitialAdOpenedEvent");
            UserProperties.totalInterstitialViews++;
            pauseGame();
        }

        private void InterstitialAdClosedEvent()
        {
            Log("InterstitialAdClosedEvent");
            // Sets the capping timestamp again at close, so the delay between interstitials counts
            // from the moment the ad closed.
            lastShowInterstitial = Time.realtimeSinceStartup;
            resumeGame();
            try
            {
                if (onInterstitialClose != null)
                {
                    onInterstitialClose();
                }
                onInterstitialClose = null;
            }
            catch
            {

            }
        }

        void onBannerAdLoadedEvent()
        {
            UserProperties.totalBannerShow++;
        }

        void onRewardedVideoAdClickedEvent(IronSourcePlacement placement)
        {
            UserProperties.totalVideoClick++;
        }

        void onInterstitialAdClickedEvent()
        {
            UserProperties.totalInterstitialClick++;
        }

        void onBannerAdClickedEvent()
        {
            UserProperties.totalBannerClick++;
        }
        #endregion
    }
}
