// Stand-in for the ironSource mediation SDK (IronSource.Agent, IronSourceEvents, banner types) and for the studio's
// IronSourceAdsManager wrapper component. No ad network is reached: a rewarded video is always available and is
// reported as watched to the end (opened, rewarded, closed), an interstitial shows once loaded, a banner loads.
using System;
using UnityEngine;

public class IronSource
{
    public static readonly IronSource Agent = new IronSource();

    bool interstitialReady;

    public bool isRewardedVideoAvailable() => true;

    public void loadInterstitial() { interstitialReady = true; }

    public bool isInterstitialReady() => interstitialReady;

    internal void showInterstitial()
    {
        if (!interstitialReady) return;
        interstitialReady = false;
        IronSourceEvents.InterstitialShown();
    }

    internal void showRewardedVideo()
    {
        IronSourceEvents.RewardedVideoWatched(new IronSourcePlacement());
    }
}

public static class IronSourceEvents
{
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action onInterstitialAdClosedEvent;
#pragma warning disable CS0067 // the click events: no ad is clicked here
    public static event Action onInterstitialAdClickedEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    // The SDK's reward event: the watched video's reward is granted through it.
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdClickedEvent;
    public static event Action onBannerAdLoadedEvent;
    public static event Action onBannerAdClickedEvent;
#pragma warning restore CS0067

    internal static void InterstitialShown()
    {
        onInterstitialAdOpenedEvent?.Invoke();
        onInterstitialAdClosedEvent?.Invoke();
    }

    internal static void RewardedVideoWatched(IronSourcePlacement placement)
    {
        onRewardedVideoAdOpenedEvent?.Invoke();
        onRewardedVideoAdRewardedEvent?.Invoke(placement);
        onRewardedVideoAdClosedEvent?.Invoke();
    }

    internal static void BannerLoaded() { onBannerAdLoadedEvent?.Invoke(); }
}

public class IronSourcePlacement
{
}

public class IronSourceError
{
}

public class IronSourceBannerSize
{
    public static readonly IronSourceBannerSize SMART = new IronSourceBannerSize();
}

public enum IronSourceBannerPosition { BOTTOM }

public class IronSourceAdsManager : MonoBehaviour
{
    bool bannerLoaded;

    public void Initialize()
    {
        Debug.Log("IronSource: initialised");
    }

    // The id a device reports when no advertising id may be used.
    public string GetAdvertiserId() => "00000000-0000-0000-0000-000000000000";

    public void LoadInterstitial(bool firstTime) { IronSource.Agent.loadInterstitial(); }

    public void ShowInterstitial() { IronSource.Agent.showInterstitial(); }

    public void ShowRewardedVideo() { IronSource.Agent.showRewardedVideo(); }

    public bool displayOrLoadBanner(IronSourceBannerSize size, IronSourceBannerPosition position)
    {
        if (!bannerLoaded) { bannerLoaded = true; IronSourceEvents.BannerLoaded(); }
        return true;
    }

    public void destroyBanner() { bannerLoaded = false; }

    public void hideBanner() { }
}
