/*
 * IronSource interstitial. It requests a load in Start and again after every close, and it wires
 * the SDK's open and close events to the base class's music and stream handling.
 */
using UnityEngine;
namespace UnityGame.Ad.IS
{
    public class AdInterstitial : global::UnityGame.Ad.AdInterstitial
    {
        protected override void Start()
        {
            base.Start();
            // This handler is registered before CloseAd, so on close the reload is requested
            // first, because event handlers run in subscription order.
            IronSourceEvents.onInterstitialAdClosedEvent += () => 
            { 
                Load();
            };
            IronSourceEvents.onInterstitialAdOpenedEvent += OpenAd;
            IronSourceEvents.onInterstitialAdClosedEvent += CloseAd;
            Load();
        }

        private static void Load()
        {
            IronSource.Agent.loadInterstitial();
        }

        protected override void ShowAd()
        {
            if (IronSource.Agent.isInterstitialReady())
            {
                IronSource.Agent.showInterstitial();
            }
            else
            {
                Load();
                // No ad is ready, so no close event will follow; pushing false here tells
                // showing-stream subscribers at once.
                _StreamShowing?.OnNext(false);
            }
        }
    }
}
