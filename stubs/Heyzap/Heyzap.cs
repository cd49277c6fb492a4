// A plain stand-in for the Heyzap ad service, called from AdManager.cs. No ads are shown: each start,
// fetch, show, hide and destroy prints one line, so a run shows which ads the game asked for;
// IsAvailable() and SetDisplayListener() print nothing.
using System;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;
        internal static bool started;

        /// <summary>Once started, every kind of ad is available.</summary>
        public static void Start(string publisherId, int options)
        {
            started = true;
            Console.WriteLine("[ads] started");
        }

        public static void ShowMediationTestSuite() => Console.WriteLine("[ads] mediation test suite shown");
    }

    public class HZBannerShowOptions
    {
        public const string POSITION_BOTTOM = "bottom";
        public string Position;
    }

    public static class HZBannerAd
    {
        public static void ShowWithOptions(HZBannerShowOptions options) => Console.WriteLine("[ads] banner shown at " + options.Position);
        public static void Hide() => Console.WriteLine("[ads] banner hidden");
        public static void Destroy() => Console.WriteLine("[ads] banner destroyed");
    }

    public static class HZInterstitialAd
    {
        public static bool IsAvailable() => HeyzapAds.started;
        public static void Show() => Console.WriteLine("[ads] interstitial shown");
    }

    public static class HZVideoAd
    {
        public static void Fetch() => Console.WriteLine("[ads] video fetched");
        public static bool IsAvailable() => HeyzapAds.started;
        public static void Show() => Console.WriteLine("[ads] video shown");
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);
        static AdDisplayListener listener;

        /// <summary>The host's setting: whether the viewer watches rewarded ads to the end or closes them early.</summary>
        public static bool WatchedToEnd = true;

        public static void Fetch() => Console.WriteLine("[ads] rewarded ad fetched");
        public static bool IsAvailable() => HeyzapAds.started;
        public static void SetDisplayListener(AdDisplayListener displayListener) => listener = displayListener;

        public static void Show()
        {
            Console.WriteLine("[ads] rewarded ad shown, " + (WatchedToEnd ? "watched to the end" : "closed early"));
            listener?.Invoke(WatchedToEnd ? "incentivized_result_complete" : "incentivized_result_incomplete", null);
        }
    }
}
