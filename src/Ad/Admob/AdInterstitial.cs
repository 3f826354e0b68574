/*
 * Admob interstitial that registers itself and calls an empty Load; its ShowAd is empty, so Show
 * only pushes true.
 */
using UnityEngine;
using UnityGame.Ad;
namespace UnityGame.Ad.Admob
{
    public class AdInterstitial : global::UnityGame.Ad.AdInterstitial
    {
        protected override void Start()
        {
            base.Start();
            Load();
        }

        private static void Load()
        {
        }

        protected override void ShowAd()
        {
        }
    }
}
