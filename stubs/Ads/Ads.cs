// Stand-ins for the ad and analytics SDKs (Unity Ads, Chartboost, Vungle, AdColony, AdMob, Google
// Analytics). A video that is asked for plays and reports a finished view through that SDK's own
// callbacks within the frames that the host runs. The public static settings say whether a
// network has a video and whether it reports at all; only tests change them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool ready = true;
        public static void Initialize(string gameId) { }
        public static bool IsReady() { return ready; }
        public static void Show(string placementId, ShowOptions showOptions)
        {
            Console.WriteLine("[unity ads] video " + placementId);
            // In this stub, every request reports Finished one second later, whatever ready says;
            // the real SDK can also report Skipped or Failed.
            Engine.Later(() => showOptions.resultCallback(ShowResult.Finished), 1f);
        }
    }
}

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation();
    }

    public enum CBImpressionError { NoAdFound }

    public class Chartboost
    {
        public static bool hasVideo = true;
        public static bool reports = true;

        public static event Action<CBLocation, int> didCompleteRewardedVideo;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
        public static event Action<CBLocation> didCloseRewardedVideo;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInPlay;
        public static event Action<CBLocation> didDisplayRewardedVideo;

        public static Chartboost CreateWithAppId(string appId, string appSignature) { return new Chartboost(); }

        public static void showRewardedVideo(CBLocation location)
        {
            Console.WriteLine("[chartboost] rewarded video");
            if (!reports) return;
            Engine.Later(() =>
            {
                if (!hasVideo) { if (didFailToLoadRewardedVideo != null) didFailToLoadRewardedVideo(location, CBImpressionError.NoAdFound); return; }
                if (didDisplayRewardedVideo != null) didDisplayRewardedVideo(location);
                // The reward is always 10 here, while the real SDK passes the amount set for the
                // app.
                if (didCompleteRewardedVideo != null) didCompleteRewardedVideo(location, 10);
                if (didCloseRewardedVideo != null) didCloseRewardedVideo(location);
            }, 1f);
        }
    }
}

public class AdFinishedEventArgs
{
    public bool IsCompletedView { get; set; }
}

public static class Vungle
{
    public static bool hasVideo = true;

    public static event Action onAdStartedEvent;
    public static event Action<AdFinishedEventArgs> onAdFinishedEvent;

    public static void init(string androidAppId, string iosAppId, string winAppId) { }
    public static bool isAdvertAvailable() { return hasVideo; }

    public static void playAdWithOptions(Dictionary<string, object> options)
    {
        Console.WriteLine("[vungle] video");
        Engine.Later(() =>
        {
            if (onAdStartedEvent != null) onAdStartedEvent();
            // In this stub, every view counts as completed, while the real network can report an
            // unfinished view.
            if (onAdFinishedEvent != null) onAdFinishedEvent(new AdFinishedEventArgs { IsCompletedView = true });
        }, 1f);
    }
}

public static class AdColony
{
    public delegate void VideoStartedDelegate();
    public delegate void VideoFinishedDelegate(bool ad_was_shown);

    public static bool hasVideo = true;
    public static VideoStartedDelegate OnVideoStarted;
    public static VideoFinishedDelegate OnVideoFinished;

    public static void Configure(string app_version, string app_id, params string[] zone_ids) { }
    public static bool IsVideoAvailable(string zone_id) { return hasVideo; }

    public static bool ShowVideoAd(string zone_id)
    {
        Console.WriteLine("[adcolony] video " + zone_id);
        Engine.Later(() =>
        {
            if (OnVideoStarted != null) OnVideoStarted();
            if (OnVideoFinished != null) OnVideoFinished(true);
        }, 1f);
        return true;
    }
}

/// <summary>Interstitials are counted and printed.</summary>
public class AdMobManager
{
    public static readonly AdMobManager Instance = new AdMobManager();
    public int fullPageAdsShown;

    public void ShowFullPageAd()
    {
        // Nothing is shown; the call is only counted and printed, unlike AdMob, which displays an
        // ad.
        fullPageAdsShown++;
        Console.WriteLine("[admob] interstitial");
    }
}

/// <summary>Events are recorded as "category/action".</summary>
public static class GoogleAnalytics
{
    public static readonly List<string> events = new List<string>();
    public static void SendEvent(string category, string action) { events.Add(category + "/" + action); }
}
