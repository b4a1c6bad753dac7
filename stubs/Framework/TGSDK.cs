// Stand-in for the Together (TGSDK) ad SDK: an ad is ready after Initialize/PreloadAd; ShowAd "plays" it over the next frames.
using System;
using UnityEngine;

namespace Together
{
    public static class TGSDK
    {
        public static Action<string> PreloadAdSuccessCallback;
        public static Action<string> PreloadAdFailedCallback;
        public static Action<string> CPAdLoadedCallback;
        public static Action<string> VideoAdLoadedCallback;
        public static Action<string> AdShowSuccessCallback;
        public static Action<string> AdShowFailedCallback;
        public static Action<string> AdCompleteCallback;
        public static Action<string> AdCloseCallback;
        public static Action<string> AdClickCallback;
        public static Action<string> AdRewardSuccessCallback;
        public static Action<string> AdRewardFailedCallback;

        private static bool s_adReady;

        public static void Initialize(string appId)
        {
            Debug.Log("[TGSDK] Initialize " + appId);
            s_adReady = true;
        }

        // Makes an ad ready and reports it loaded.
        public static void PreloadAd()
        {
            s_adReady = true;
            Debug.Log("[TGSDK] PreloadAd");
            PreloadAdSuccessCallback?.Invoke(string.Empty);
            VideoAdLoadedCallback?.Invoke(string.Empty);
        }

        public static bool CouldShowAd(string scene)
        {
            return s_adReady;
        }

        // Plays the ready ad: on the following frames (unscaled time) AdShowSuccess, AdRewardSuccess, then AdClose, each with the scene.
        public static void ShowAd(string scene)
        {
            if (!s_adReady)
            {
                AdShowFailedCallback?.Invoke(scene);
                return;
            }
            s_adReady = false;
            Debug.Log("[TGSDK] ShowAd " + scene);
            Action<string>[] steps = { AdShowSuccessCallback, AdRewardSuccessCallback, AdCloseCallback };
            int step = 0;
            Timer.AddTimer(0.02f, true, steps.Length, "TGSDK.ShowAd", delegate (object[] args)
            {
                steps[step++]?.Invoke(scene);
            });
        }
    }
}
