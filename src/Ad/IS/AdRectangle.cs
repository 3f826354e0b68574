/*
 * IronSource rectangle that uses the same native banner as the IronSource banner ad. Start claims
 * the shared slot before base.Start, so its first ShowBase skips ChangeInstance and shows the
 * rectangle loaded at startup. Each load requests a bottom rectangle, hides it, and after loading
 * lifts the native container by a density-scaled amount on the Android UI thread. Hiding destroys
 * the banner and reloads it one frame later, so a new hidden rectangle waits for the next Show.
 */
using System;
using UniRx;

using UnityEngine;
using UnityGame.App.Manager;
using UnityGame.Utility;
namespace UnityGame.Ad.IS
{
    public class AdRectangle : global::UnityGame.Ad.AdRectangle
    {
        private const string AndroidBridge = "com.ironsource.unity.androidbridge.AndroidBridge";
        protected override void Start()
        {
            _CurrentInstance = this;
            base.Start();
        }

        protected override void LoadAd(bool isSetup)
        {
            // Hidden right after loading so that preloading never shows it. The loaded handler runs
            // once and removes itself, so later loads of either ad do not run it again.
            IronSource.Agent.loadBanner(IronSourceBannerSize.RECTANGLE, IronSourceBannerPosition.BOTTOM);
            IronSource.Agent.hideBanner();
            // Captured by the UI-thread runnable. Example: a density of 3.0 gives a translation of
            // -40 * 3 = -120, which moves the container up.
            var density = ScreenUtility.GetDensity();
            AndroidJavaObject ins = null;
            // The bridge singleton is fetched while the class handle is open, and the handle is
            // disposed when the block ends.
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
                currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    ins?.Get<AndroidJavaObject>("mBannerContainer")?.Call("setTranslationY", -40f * density);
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
            IronSource.Agent.destroyBanner();
            // The reload waits one frame after destroyBanner; AddTo ties the subscription to this
            // component, so it is dropped if the component is destroyed first.
            Observable
                .ReturnUnit()
                .DelayFrame(1)
                .Take(1)
                .Subscribe(_ =>
                {
                    LoadAd(false);
                })
                .AddTo(this);
        }

        protected override void ChangeInstance()
        {
            IronSource.Agent.destroyBanner();
        }
    }
}
