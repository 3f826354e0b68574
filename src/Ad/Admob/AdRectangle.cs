/*
 * Admob rectangle whose load, show and hide steps are empty, so only AdBase's placeholder state
 * changes; PostHideAd calls HideAd again.
 */
using UnityGame.Ad;
namespace UnityGame.Ad.Admob
{
    public class AdRectangle : global::UnityGame.Ad.AdRectangle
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
