namespace Evvezo.Utils
{
    /// <summary>
    /// Names of the analytics events that the ads layer logs.
    /// </summary>
    public class QuaroNorLogEventManager
    {
        public class FirebaseLogEvent
        {
            // String constants, not an enum: callers pass them as event names.
            public class Enum
            {
                public const string EvIncrementalInterstitialAds = "incremental_interstitial_ads";
                public const string EvIncrementalRewardedVideoAds = "incremental_rewarded_video_ads";
            }
        }
    }
}
