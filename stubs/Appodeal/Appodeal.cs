// Stands in for the Appodeal ads SDK (AppodealAds.Unity.Api, AppodealAds.Unity.Common): ads of the initialized
// types load just after initialize (when online); show prints "[ad] <type> shown" to standard output and the
// listener hears shown, finished and closed over the next updates, then the ad loads again.
using System;
using System.Collections.Generic;
using System.Linq;
using AppodealAds.Unity.Common;
using StandIn;
using UnityEngine;

namespace AppodealAds.Unity.Common
{
    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded(bool isPrecache);
        void onInterstitialFailedToLoad();
        void onInterstitialShown();
        void onInterstitialClosed();
        void onInterstitialClicked();
        void onInterstitialExpired();
    }

    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded(bool isPrecache);
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(double amount, string name);
        void onRewardedVideoClosed(bool finished);
        void onRewardedVideoExpired();
        void onRewardedVideoClicked();
    }

    public interface INonSkippableVideoAdListener
    {
        void onNonSkippableVideoLoaded(bool isPrecache);
        void onNonSkippableVideoFailedToLoad();
        void onNonSkippableVideoShown();
        void onNonSkippableVideoFinished();
        void onNonSkippableVideoClosed(bool finished);
        void onNonSkippableVideoExpired();
    }
}

namespace AppodealAds.Unity.Api
{
    public static class Appodeal
    {
        public const int NONE = 0;
        public const int INTERSTITIAL = 1;
        public const int REWARDED_VIDEO = 2;
        public const int NON_SKIPPABLE_VIDEO = 4;

        static readonly int[] types = { INTERSTITIAL, REWARDED_VIDEO, NON_SKIPPABLE_VIDEO };
        static readonly HashSet<int> loaded = new HashSet<int>();
        static int initialized;
        static IInterstitialAdListener interstitial;
        static IRewardedVideoAdListener rewarded;
        static INonSkippableVideoAdListener nonSkippable;

        static string Name(int type) => type == INTERSTITIAL ? "interstitial" : type == REWARDED_VIDEO ? "rewarded_video" : "non_skippable_video";

        public static void setInterstitialCallbacks(IInterstitialAdListener listener) => interstitial = listener;
        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) => rewarded = listener;
        public static void setNonSkippableVideoCallbacks(INonSkippableVideoAdListener listener) => nonSkippable = listener;
        public static void disableNetwork(string network) => Debug.Log("[appodeal] network disabled: " + network);
        public static void disableLocationPermissionCheck() => Debug.Log("[appodeal] location permission check disabled");

        /// <summary>
        /// The app key is ignored here, so any key loads ads of the given types; the real SDK needs
        /// the key of an app registered with Appodeal.
        /// </summary>
        public static void initialize(string appKey, int adTypes)
        {
            Debug.Log("[appodeal] initialize " + adTypes);
            initialized |= adTypes;
            foreach (int type in types.Where(t => (adTypes & t) != 0)) Load(type);
        }

        public static bool isLoaded(int adTypes) => types.Any(t => (adTypes & t) != 0 && loaded.Contains(t));

        public static bool show(int adTypes) => show(adTypes, "default");

        /// <summary>
        /// The placement is ignored here; the real SDK applies the settings of that placement,
        /// which can keep an ad from showing.
        /// </summary>
        public static bool show(int adTypes, string placement)
        {
            int type = types.FirstOrDefault(t => (adTypes & t) != 0 && loaded.Contains(t));
            if (type == NONE) { Debug.Log("[appodeal] show " + adTypes + ": nothing loaded"); return false; }
            loaded.Remove(type);
            Console.Out.WriteLine("[ad] " + Name(type) + " shown");
            Later.Run(() => Shown(type), 1);
            Later.Run(() => Finished(type), 2);
            Later.Run(() => Load(type), 1);
            return true;
        }

        /// <summary>The ad of that type loads later (fails offline).</summary>
        static void Load(int type)
        {
            Later.Run(() =>
            {
                bool ok = Later.Online && (initialized & type) != 0;
                if (ok) loaded.Add(type);
                Debug.Log("[appodeal] " + Name(type) + (ok ? " loaded" : " failed to load"));
                if (type == INTERSTITIAL) { if (ok) interstitial?.onInterstitialLoaded(false); else interstitial?.onInterstitialFailedToLoad(); }
                if (type == REWARDED_VIDEO) { if (ok) rewarded?.onRewardedVideoLoaded(false); else rewarded?.onRewardedVideoFailedToLoad(); }
                if (type == NON_SKIPPABLE_VIDEO) { if (ok) nonSkippable?.onNonSkippableVideoLoaded(false); else nonSkippable?.onNonSkippableVideoFailedToLoad(); }
            });
        }

        static void Shown(int type)
        {
            if (type == INTERSTITIAL) interstitial?.onInterstitialShown();
            if (type == REWARDED_VIDEO) rewarded?.onRewardedVideoShown();
            if (type == NON_SKIPPABLE_VIDEO) nonSkippable?.onNonSkippableVideoShown();
        }

        static void Finished(int type)
        {
            Debug.Log("[appodeal] " + Name(type) + " finished and closed");
            if (type == INTERSTITIAL) interstitial?.onInterstitialClosed();
            // Every rewarded video here ends as watched in full, with amount 1 and name "reward";
            // the real SDK reports the amount and currency set for the placement and can close a
            // video that was not finished.
            if (type == REWARDED_VIDEO) { rewarded?.onRewardedVideoFinished(1, "reward"); rewarded?.onRewardedVideoClosed(true); }
            if (type == NON_SKIPPABLE_VIDEO) { nonSkippable?.onNonSkippableVideoFinished(); nonSkippable?.onNonSkippableVideoClosed(true); }
        }
    }
}
