using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuaroNor;

namespace Evvezo.Utils
{
    /// <summary>
    /// Singleton that starts IronSource, paces interstitials with a time cap and retries, drives
    /// rewarded video results and banners, and forwards analytics through logEventAction.
    /// </summary>
    public class AdsService : SingletonMono<AdsService>
    {
        private static void Log(object message)
        {
            QuaroNor.Utils.Log("AdsService", message);
        }

        public IronSourceAdsManager ironSourceManager;

        public static Action<bool> requestLoadingUIAction;

        /// <summary>
        /// PlayeRPrefs.
        /// </summary>
        private const string INCREMENTAL_INTERSTITIAL_ADS = "AMA_INC_INTERSTITIAL_ADS";
        private const string INCREMENTAL_VIDEO_ADS = "AMA_INC_VIDEO_ADS";

        #region public properties

        public bool isAutoInitial = true;
        public bool isCanShowAds = true;
        public bool isCanShowLog = true;

        public float intestitialAdsTimeCapping = 60f;
        public int maxTimeRetryIntestitialAds = 3;
        public int maxTimeRetryRewardAds = 2;

        /// <summary>
        /// Background logic
        /// </summary>
        private bool isSpaceCanShowAds = true;
        public bool IsSpaceCanShowAds { get { return isSpaceCanShowAds; } }
        public void SetConditionalSpaceShowAds(bool isAllow)
        {
            isSpaceCanShowAds = isAllow;
        }

        #endregion

        public static Action<RewardVideoResult> requestMessageUIAction;

        public static Action<TypeReward> callbackRewardedVideo;

        public static Action<CustomEvent> logEventAction;

        #region private variables

        //--------------------------------------------------------------
        //---------------Variable control INTERSTITIAL ADS -------------
        //--------------------------------------------------------------
        private int currentFullAdsIndex;
        private bool isRetryAllInterstitialAdsError;
        private float lastTimeAdsShown;
        private float currentTimeInGame;

        //--------------------------------------------------------------
        //---------------Variable control VIDEO REWARD ADS -------------
        //--------------------------------------------------------------
        private int currentVideoRewardIndex;
        private bool isRetryAllRewardedAdsError;
        private bool isAllowShowReward;
        private TypeReward typeReward;

        private bool isClicked;
        private int indexTimeout;
        #endregion

        public void LogEvent(string eventName, Dictionary<string, string> param)
        {
            // An event with a null or empty name, or with no subscriber, is dropped silently.
            if (!String.IsNullOrEmpty(eventName))
            {
                if (logEventAction != null)
                {
                    logEventAction(new CustomEvent(eventName, param));
                }
            }

        }

        // Use this to log event with one parameters
        public void LogEvent(string eventName, string eventKey, string eventValue)
        {
            // A null eventKey throws ArgumentNullException from the Dictionary indexer.
            Dictionary<string, string> param = new Dictionary<string, string>();
            param[eventKey] = eventValue;
            LogEvent(eventName, param);
        }

        public bool CheckCanShowAds()
        {
            return isCanShowAds;
        }

        public TypeReward GetTypeReward() { return typeReward; }


        #region inherit functions

        private static bool rewardedEventJoined;

        private void Awake()
        {
            // No scene holds an AdsService: the one SingletonMono creates gets its IronSource
            // wrapper here. The SDK's reward event is joined once for the whole run and goes to
            // the live instance, as a video watched to the end.
            if (ironSourceManager == null)
            {
                ironSourceManager = gameObject.AddComponent<IronSourceAdsManager>();
            }
            if (!rewardedEventJoined)
            {
                rewardedEventJoined = true;
                IronSourceEvents.onRewardedVideoAdRewardedEvent += placement => Instance.OnFinishRewardVideo(RewardVideoResult.FINISH_REWARD_ADS);
            }
        }

        private void Start()
        {
            if (isAutoInitial)
            {
                Initialize();
            }
        }

        private void Update()
        {

            // Game clock for the interstitial cap. Time.deltaTime is scaled, so the clock stops
            // while Time.timeScale is 0.
            currentTimeInGame += Time.deltaTime;
        }

        #endregion

        /// <summary>
        /// INITIALIZE ADS
        /// </summary>
        public void Initialize()
        {
            if (isCanShowAds)
            {
                Log("Ads Service Initialize");

            }

            //----------Initial IronSource---------
            ironSourceManager.Initialize();
            StartCoroutine(DelayCacheIronSrcAds());

        }


        public string GetAdvertiseId()
        {
            // Returns an empty string instead of throwing when no manager is assigned.
            if (ironSourceManager != null)
            {
                return ironSourceManager.GetAdvertiserId();
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Show an interstitial ads
        /// </summary>
        public void ShowInterstitialAds()
        {
            if (isCanShowLog)
            {
                Log("ShowInterstitialAds()");

            }
            // When ads are disabled, the call returns before any analytics event is sent.
            if (!isCanShowAds) return;
            // Both clocks start at 0, so with a 60 s cap the first interstitial is refused until
            // 60 s of game time have passed. If the ad was shown at 100 s, the next one is allowed
            // at 160 s. The "client_call_show" event is logged whenever the cap has passed, even
            // when IsSpaceCanShowAds blocks the show.
            if (currentTimeInGame - lastTimeAdsShown >= intestitialAdsTimeCapping)
            {
                if (isCanShowLog)
                {
                    Log("Pass Capping Time-> OnShowFullScreenAdsRoutine()");

                }

                //------Check is there condition to show ads----------

                if (IsSpaceCanShowAds)
                {
                    // Cleared before the request so that only an error reported after this call
                    // triggers a retry.
                    isRetryAllInterstitialAdsError = false;

                    ShowFullScreenQueue();

                    StopCoroutine("OnShowFullScreenAdsRoutine"); //Reset Coroutine
                    StartCoroutine("OnShowFullScreenAdsRoutine");
                }

                //Add Log

                LogEvent("intersitial_ads", "status", "client_call_show");
            }
            else
            {
                if (isCanShowLog)
                {
                    Log("ShowInterstitialAds: is not enough time for capping ads, still remain second:" +
                             ((intestitialAdsTimeCapping) - (currentTimeInGame - lastTimeAdsShown)));
                }
            }
        }

        /// <summary>
        /// Waits a moment, then loads the first interstitial ad
        /// </summary>
        private IEnumerator DelayCacheIronSrcAds()
        {
            // Loading is delayed 3 s after IronSource Initialize instead of running right after
            // it.
            yield return new WaitForSeconds(3f);

            if (isCanShowLog)
            {
                Log("ironSourceManager->LoadInterstitial first time");

            }
            ironSourceManager.LoadInterstitial(true);
        }

        /// <summary>
        /// The function is responsible for receiving the information that the ads has been displayed
        /// </summary>
        public void ResetDefaultInterstitialAds()
        {
            // This is the only place that moves lastTimeAdsShown, so the cap counts from the
            // reported display, not from the request. If this is never called, the cap never
            // restarts.
            lastTimeAdsShown = currentTimeInGame;
            isRetryAllInterstitialAdsError = false;
        }

        /// <summary>
        /// The error passed in the adsQueue
        /// </summary>
        public void AdsInterstitialQueueError()
        {
            isRetryAllInterstitialAdsError = true;
        }

        public void ResetRoutineAds()
        {
            isRetryAllInterstitialAdsError = false;
            StopCoroutine("OnShowFullScreenAdsRoutine");
        }

        /// <summary>
        /// Resend the request to the server will show the ads
        /// </summary>
        private void ShowFullScreenQueue()
        {
            ironSourceManager.ShowInterstitial();
        }

        /// <summary>
        /// Request the display of ads every 2 s until completion of the logic
        /// </summary>
        /// <returns>The full screen ads routine.</returns>
        private IEnumerator OnShowFullScreenAdsRoutine()
        {
            int countRetry = 0; //Record number of request for adsQueue

            // Each pass waits 2 s and then retries only if an error was reported. With 3 tries
            // that is at most 3 extra ShowInterstitial calls over about 6 s. The loop stops at the
            // first check that finds no error.
            while (countRetry < maxTimeRetryIntestitialAds)
            {

                countRetry++;

                yield return new WaitForSeconds(2f);

                if (isRetryAllInterstitialAdsError)
                {
                    if (IsSpaceCanShowAds)
                    {
                        if (isCanShowLog)
                        {
                            Log("OnShowFullScreenAdsRoutine->Retry Again:" + countRetry);
                        }
                        ShowFullScreenQueue();
                    }
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Gets the time capping remain.
        /// </summary>
        /// <returns>The time capping remain.</returns>
        public float GetTimeCappingRemain()
        {
            // Goes negative once the cap has passed. With a cap of 60, last shown at 10 and clock
            // at 100, the result is -30.
            return (intestitialAdsTimeCapping - (currentTimeInGame - lastTimeAdsShown));
        }

        /// <summary>
        /// Apply the state from the listener to start the logic trigger check show rewardVideo
        /// </summary>
        /// <param name="state">State.</param>
        public void OnFinishRewardVideo(RewardVideoResult state)
        {
            // The result is handled before the retry flag is cleared and the timeout is stopped.
            OnVideoRewardResult(state);
            isRetryAllRewardedAdsError = false;
            StopCoroutine("TimeOutVideoReward");
        }

        private void RewardFinishVideoAd()
        {
            if (isCanShowLog)
            {
                Log("RewardFinishVideoAd->Finish Reward Video: Add bonus in here");
            }

            if (callbackRewardedVideo != null)
            {
                callbackRewardedVideo.Invoke(typeReward);
            }
        }

        /// <summary>
        /// indexTimeout works as a token. A newer call with another index takes it over, and the
        /// older routine ends at its next 2 s check without reporting.
        /// </summary>
        private IEnumerator TimeOutVideoReward(int countIndex)
        {
            //------ Setup timeout -> cancel reward--------

            indexTimeout = countIndex;
            //--------------------------

            int countRetry = 0; //Record number of request for adsQueue

            // With maxTimeRetryRewardAds = 2 the window is about 4 s, with a retry after each wait
            // while the error flag is set.
            while (countRetry < maxTimeRetryRewardAds)
            {
                countRetry++;
                yield return new WaitForSeconds(2f);

                if (indexTimeout != countIndex)
                {
                    yield break;
                }

                if (isRetryAllRewardedAdsError)
                {
                    if (isCanShowLog)
                    {
                        Log("TimeOutVideoReward->Retry Again:" + countRetry);
                    }
                    ShowVideoRewardQueue();
                }
            }

            if (isCanShowLog)
            {
                Debug.LogWarning("TimeOutVideoReward:" + isClicked);

            }

            // TIME_OUT is shown only if no result has cleared isClicked before the window ends.
            if (isClicked)
            {
                if (requestLoadingUIAction != null)
                {
                    requestLoadingUIAction(false);
                }
                if (requestMessageUIAction != null)
                {
                    requestMessageUIAction(RewardVideoResult.TIME_OUT);
                }

            }

        }

        /// <summary>
        /// Shows a rewarded video for the given reward; the result comes back through OnFinishRewardVideo,
        /// or the timeout reports TIME_OUT.
        /// </summary>
        public void ShowRewardedVideoAds(TypeReward type)
        {
            typeReward = type;
            isAllowShowReward = true;
            isClicked = true;
            StartCoroutine(TimeOutVideoReward(++currentVideoRewardIndex));
            ShowVideoRewardAdsProgress();
        }

        /// <summary>
        /// Invite a reward video in the case of rewardVideo Ads
        /// </summary>
        public void ShowVideoRewardQueue()
        {
            ironSourceManager.ShowRewardedVideo();
        }

        /// <summary>
        /// Display reward video
        /// </summary>
        private void ShowVideoRewardAdsProgress()
        {
            // Nothing happens, not even the loading UI, unless isAllowShowReward is set.
            if (isAllowShowReward)
            {
                if (requestLoadingUIAction != null)
                {
                    requestLoadingUIAction(true);
                }
                // Clears any earlier error so retries apply only to this request.
                ResetQueueVideoReward();
                ShowVideoRewardQueue();
            }
        }

        /// <summary>
        /// Reset the queue call video reward
        /// </summary>
        public void ResetQueueVideoReward()
        {
            isRetryAllRewardedAdsError = false;
        }

        /// <summary>
        /// Reset the queue call video reward if has error
        /// </summary>
        public void AdsVideoRewardQueueError()
        {
            isRetryAllRewardedAdsError = true;
        }


        /// <summary>
        /// Result after rewardVideoAds
        /// </summary>
        /// <param name="result">Result.</param>
        private void OnVideoRewardResult(RewardVideoResult result)
        {
            Debug.Log("====> AdsService.OnVideoRewardResult====" + result);
            // Cleared first so that a running timeout does not also show TIME_OUT after a real
            // result.
            isClicked = false;
            if (requestLoadingUIAction != null)
            {
                requestLoadingUIAction(false);
            }

            switch (result)
            {
                case RewardVideoResult.FINISH_REWARD_ADS:
                    RewardFinishVideoAd();
                    break;

                // A skip is reported to the UI the same way as an error, so neither one grants the
                // reward.
                case RewardVideoResult.SKIP:
                case RewardVideoResult.ERROR:

                    if (isAllowShowReward)
                    {
                        if (requestLoadingUIAction != null)
                        {
                            requestLoadingUIAction(false);
                        }

                        if (requestMessageUIAction != null)
                        {
                            requestMessageUIAction(RewardVideoResult.ERROR);
                        }

                    }

                    break;
            }
        }

        #region log value

        public void LogIncFullAds()
        {
            // The counter is kept in PlayerPrefs, so it keeps counting across sessions. A stored 4
            // is logged as quantity 5.
            int incVal = PlayerPrefs.GetInt(INCREMENTAL_INTERSTITIAL_ADS, 0);
            incVal++;
            PlayerPrefs.SetInt(INCREMENTAL_INTERSTITIAL_ADS, incVal);
            //Add Log
            Dictionary<string, string> data = new Dictionary<string, string>();
            data["quantity"] = incVal.ToString();
            LogEvent(QuaroNorLogEventManager.FirebaseLogEvent.Enum.EvIncrementalInterstitialAds, data);

            if (isCanShowLog)
            {
                Log("LogIncFullAds:" + incVal);
            }
        }

        public void LogIncVideoAds()
        {
            int incVal = PlayerPrefs.GetInt(INCREMENTAL_VIDEO_ADS, 0);
            incVal++;
            PlayerPrefs.SetInt(INCREMENTAL_VIDEO_ADS, incVal);
            //Add Log
            Dictionary<string, string> data = new Dictionary<string, string>();
            data["quantity"] = incVal.ToString();
            LogEvent(QuaroNorLogEventManager.FirebaseLogEvent.Enum.EvIncrementalRewardedVideoAds, data);

            if (isCanShowLog)
            {
                Log("LogIncVideoAds:" + incVal);
            }
        }

        #endregion

        #region IRON_SOURCE_BANNER
        /// <summary>
        /// Returns false without touching a banner that is already showing when ad-free was bought
        /// or remote config turns banners off. Use hideBanner or destroyBanner to remove one.
        /// </summary>
        public bool displayOrLoadBanner()
        {
            // Purchased Ad-free Product Id. Don't show Ad banner.
            if (IAPManager.isPurchased(IAPManager.AD_FREE_PRODUCT_ID))
                return false;

            // Config enables banner.
            if (!QuaroNor.RemoteConfig.getInstance().getConfigEnableBanner())
                return false;

            return ironSourceManager.displayOrLoadBanner(IronSourceBannerSize.SMART, IronSourceBannerPosition.BOTTOM);
        }

        public void destroyBanner() { ironSourceManager.destroyBanner(); }

        public void hideBanner()
        {
            // Calling this with no manager assigned does nothing.
            if (ironSourceManager != null)
            {
                ironSourceManager.hideBanner();
            }
        }
        #endregion

    }
}
