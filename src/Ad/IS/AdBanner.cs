using System;
using UniRx;

using UnityEngine;
using UnityGame.App.Manager;
namespace UnityGame.Ad.IS
{
    /// <summary>
    /// Bottom banner for ironSource. It shares the native banner slot with the rectangle, so
    /// ChangeInstance destroys whatever is loaded first.
    /// </summary>
    public class AdBanner : global::UnityGame.Ad.AdBanner
    {
        private const string AndroidBridge = "com.ironsource.unity.androidbridge.AndroidBridge";
        protected override void LoadAd(bool isSetup)
        {
            // After this banner load, the native container's vertical shift is reset to 0. This
            // undoes the lift that the rectangle applies to the same container. The handler runs
            // once and removes itself, so later loads of either ad do not run it again.
            IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM);
            AndroidJavaObject ins = null;
            using (var cls = new AndroidJavaClass(AndroidBridge))
            {
                ins = cls.CallStatic<AndroidJavaObject>("getInstance");
            }
            using var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            Action onLoaded = null;
            onLoaded = () =>
            {
                IronSourceEvents.onBannerAdLoadedEvent -= onLoaded;
                // Android views may only be changed on the UI thread, hence runOnUiThread.
                currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    ins?.Get<AndroidJavaObject>("mBannerContainer")?.Call("setTranslationY", 0f);
                }));
                currentActivity.Dispose();
            };
            IronSourceEvents.onBannerAdLoadedEvent += onLoaded;
        }

        protected override void ShowAd()
        {
            IronSource.Agent.displayBanner();
        }

        protected override void HideAd()
        {
            IronSource.Agent.hideBanner();
        }

        protected override void ChangeInstance()
        {
            IronSource.Agent.destroyBanner();
        }
    }
}
