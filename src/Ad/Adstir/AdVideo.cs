/*
 * Adstir rewarded video with empty ShowAd and Load, so Show stores the callback and pushes true,
 * but Complete is never called here.
 */
using UnityGame.Ad;
using UnityGame.Utility;
namespace UnityGame.Ad.Adstir
{
    public class AdVideo : global::UnityGame.Ad.AdVideo
    {
        private const int Spot = 1;
        private const string MediaUserId = "";
        private bool _IsCompleted;

        protected override void Start()
        {
            base.Start();
        }

        protected override void ShowAd()
        {
        }
        private void Load()
        {
        }
    }
}
