// Stand-in for the IronSource ads SDK: no ad network behind it; keeps what it was asked.
using System;
using System.Collections.Generic;

public sealed class IronSource
{
    public static IronSource Agent { get; } = new IronSource();
    public static readonly List<string> Calls = new List<string>();
    public static int InitCount { get; private set; }
    public static string AppKey { get; private set; }
    public static string[] AdUnits { get; private set; }
    public static bool Paused { get; private set; }
    public static IronSourceBannerSize BannerSize { get; private set; }
    public static IronSourceBannerPosition BannerPosition { get; private set; }
    public static bool BannerLoaded { get; private set; }
    public static bool BannerShown { get; private set; }
    public static bool BannerDestroyed { get; private set; }
    public static bool InterstitialReady { get; private set; }
    public static bool RewardedVideoAvailable { get; private set; }
    public static bool RewardNextVideo = true;

    private IronSource()
    {
    }

    public static void SetRewardedVideoAvailable(bool available)
    {
        RewardedVideoAvailable = available;
        IronSourceEvents.RaiseAvailabilityChanged(available);
    }

    internal static void ResetStub()
    {
        Calls.Clear();
        InitCount = 0;
        AppKey = null;
        AdUnits = null;
        Paused = false;
        BannerSize = null;
        BannerPosition = IronSourceBannerPosition.BOTTOM;
        BannerLoaded = BannerShown = BannerDestroyed = false;
        InterstitialReady = RewardedVideoAvailable = false;
        RewardNextVideo = true;
        IronSourceEvents.Clear();
    }

    public void init(string appKey, params string[] adUnits)
    {
        Calls.Add("init:" + appKey + ":" + string.Join(",", adUnits));
        InitCount++;
        AppKey = appKey;
        AdUnits = adUnits;
    }

    public void onApplicationPause(bool isPaused)
    {
        Calls.Add("onApplicationPause:" + isPaused);
        Paused = isPaused;
    }

    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position)
    {
        Calls.Add("loadBanner:" + size + ":" + position);
        BannerSize = size;
        BannerPosition = position;
        BannerLoaded = BannerShown = true;
        BannerDestroyed = false;
        // The loaded event fires inside this call and loading never fails; in the real SDK the
        // result arrives later from the ad network.
        IronSourceEvents.RaiseBannerLoaded();
    }

    public void displayBanner()
    {
        Calls.Add("displayBanner");
        BannerShown = BannerLoaded;
    }

    public void hideBanner()
    {
        Calls.Add("hideBanner");
        BannerShown = false;
    }

    public void destroyBanner()
    {
        Calls.Add("destroyBanner");
        BannerSize = null;
        BannerLoaded = BannerShown = false;
        BannerDestroyed = true;
    }

    public void loadInterstitial()
    {
        Calls.Add("loadInterstitial");
        // The interstitial is ready at once and raises no ready or failed event; the real SDK
        // reports the load result later through its events.
        InterstitialReady = true;
    }

    public bool isInterstitialReady()
    {
        Calls.Add("isInterstitialReady");
        return InterstitialReady;
    }

    public void showInterstitial()
    {
        Calls.Add("showInterstitial");
        if (InterstitialReady)
        {
            InterstitialReady = false;
            IronSourceEvents.RaiseInterstitialShown();
        }
    }

    public bool isRewardedVideoAvailable()
    {
        Calls.Add("isRewardedVideoAvailable");
        return RewardedVideoAvailable;
    }

    public void showRewardedVideo()
    {
        Calls.Add("showRewardedVideo");
        if (RewardedVideoAvailable)
        {
            // The opened, rewarded and closed events all fire inside this call; the real SDK
            // raises them later, while the ad plays and after it ends.
            IronSourceEvents.RaiseRewardedVideoShown(RewardNextVideo);
        }
        else
        {
            IronSourceEvents.RaiseRewardedVideoShowFailed(new IronSourceError(1, "No video available"));
        }
    }
}

public static class IronSourceEvents
{
    public static event Action onBannerAdLoadedEvent;
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action onInterstitialAdClosedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

    internal static void RaiseBannerLoaded() => onBannerAdLoadedEvent?.Invoke();
    internal static void RaiseAvailabilityChanged(bool available) => onRewardedVideoAvailabilityChangedEvent?.Invoke(available);
    internal static void RaiseRewardedVideoShowFailed(IronSourceError error) => onRewardedVideoAdShowFailedEvent?.Invoke(error);

    internal static void RaiseInterstitialShown()
    {
        onInterstitialAdOpenedEvent?.Invoke();
        onInterstitialAdClosedEvent?.Invoke();
    }

    internal static void RaiseRewardedVideoShown(bool rewarded)
    {
        onRewardedVideoAdOpenedEvent?.Invoke();
        if (rewarded)
        {
            onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement("DefaultRewardedVideo"));
        }
        onRewardedVideoAdClosedEvent?.Invoke();
    }

    internal static void Clear()
    {
        onBannerAdLoadedEvent = onInterstitialAdOpenedEvent = onInterstitialAdClosedEvent = null;
        onRewardedVideoAdOpenedEvent = onRewardedVideoAdClosedEvent = null;
        onRewardedVideoAdRewardedEvent = null;
        onRewardedVideoAvailabilityChangedEvent = null;
        onRewardedVideoAdShowFailedEvent = null;
    }
}

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "REWARDED_VIDEO";
    public const string INTERSTITIAL = "INTERSTITIAL";
    public const string BANNER = "BANNER";
}

public sealed class IronSourceBannerSize
{
    public static readonly IronSourceBannerSize BANNER = new IronSourceBannerSize("BANNER");
    public static readonly IronSourceBannerSize RECTANGLE = new IronSourceBannerSize("RECTANGLE");
    public string Description { get; }

    private IronSourceBannerSize(string description)
    {
        Description = description;
    }

    public override string ToString() => Description;
}

public enum IronSourceBannerPosition
{
    TOP,
    BOTTOM
}

public sealed record IronSourcePlacement(string PlacementName);

public sealed record IronSourceError(int Code, string Description);
