/*
 * Unity Ads rewarded video with an empty ShowAd; it only registers itself, so Show stores the
 * callback and pushes true.
 */
using UnityEngine;
using UnityGame.Ad;

namespace UnityGame.Ad.UnityAds
{
    public class AdVideo : global::UnityGame.Ad.AdVideo
    {
        private const string PlacementId = "rewardedVideo";

        protected override void Start()
        {
            base.Start();
        }

        protected override void ShowAd()
        {
        }
    }
}
