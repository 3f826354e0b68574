/*
 * Unity Ads interstitial with an empty ShowAd; it only registers itself, so Show just pushes true
 * on the showing stream.
 */
using UnityEngine;
using UnityGame.Ad;
namespace UnityGame.Ad.UnityAds
{
    public class AdInterstitial : global::UnityGame.Ad.AdInterstitial
    {
        private const string PlacementId = "video";

        protected override void Start()
        {
            base.Start();
        }

        protected override void ShowAd()
        {
        }
    }
}
