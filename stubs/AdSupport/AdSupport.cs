// Stands in for the ad SDK (LANSAVANAdSupport: interstitials and rewarded videos): no ad ever loads, so nothing is ready or shown; each call is logged.
using System;
using UnityEngine;

namespace LANSAVANAdSupport
{
    public static class AdSupport
    {
        public static bool IsInitialized { get; private set; }

        public static InterstitialManager Interstitial { get; } = new InterstitialManager();

        public static RewardedVideoManager RewardedVideo { get; } = new RewardedVideoManager();

        /// <summary>Takes the ad configuration (JSON text from the server settings).</summary>
        public static void Initialize(string jsonConfig)
        {
            Debug.Log("AdSupport.Initialize(" + jsonConfig + ")");
            IsInitialized = true;
        }
    }

    public sealed class InterstitialManager
    {
        public event Action<string> OnLoaded;
        public event Action<string> OnShown;
        public event Action<string> OnDismissed;
        public event Action<string> OnClicked;

        /// <summary>Never ready: no interstitial ever loads.</summary>
        public bool IsReady(string placement)
        {
            return false;
        }

        /// <summary>Whether the placement's pacing allows an ad now; always, once the SDK is initialized.</summary>
        public bool IsTimeForPlacement(string placement, bool forShow)
        {
            return AdSupport.IsInitialized;
        }

        public void Load(string placement)
        {
            Debug.Log("AdSupport.Interstitial.Load(" + placement + "): no fill");
        }

        public void Show(string placement)
        {
            Debug.Log("AdSupport.Interstitial.Show(" + placement + "): not ready");
        }
    }

    public sealed class RewardedVideoManager
    {
        /// <summary>What a rewarded video grants when watched to the end.</summary>
        public sealed class RewardedVideoData
        {
            public RewardedVideoData(string placement)
            {
                Placement = placement;
            }

            public string Placement { get; }

            public override string ToString()
            {
                return "[RewardedVideoData placement=" + Placement + "]";
            }
        }

        public event Action<string> OnLoaded;
        public event Action<string> OnShown;
        public event Action<string> OnClosed;
        public event Action<RewardedVideoData> OnReceivedReward;

        /// <summary>Never ready: no video ever loads.</summary>
        public bool IsReady(string placement)
        {
            return false;
        }

        public void Load(string placement)
        {
            Debug.Log("AdSupport.RewardedVideo.Load(" + placement + "): no fill");
        }

        public void Show(string placement)
        {
            Debug.Log("AdSupport.RewardedVideo.Show(" + placement + "): not ready");
        }
    }
}
