/*
 * Admob banner whose load, show and hide steps are empty, so only AdBase's placeholder state
 * changes; PostHideAd calls the empty HideAd again.
 */
using UnityGame.Ad;
namespace UnityGame.Ad.Admob
{
    public class AdBanner : global::UnityGame.Ad.AdBanner
    {
        protected override void LoadAd(bool isSetup)
        {
        }

        protected override void ShowAd()
        {
        }

        protected override void HideAd()
        {
        }

        protected override void PostHideAd()
        {
            HideAd();
        }
    }
}
