using UnityGame.Ad;
namespace UnityGame.Ad.Admob
{
    /// <summary>
    /// Derives from AdBanner, so it is reached through AdBanner's Show, Hide and Load and takes the
    /// banner's static slot.
    /// </summary>
    public class AdRectangle : global::UnityGame.Ad.AdBanner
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
