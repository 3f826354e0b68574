/*
 * IronSource rewarded video. Start wires the SDK events: availability changes feed _StreamLoad,
 * and a reward flag set between open and close decides whether the Show callback runs.
 */
using UnityEngine;
using UnityGame.App.Manager;
namespace UnityGame.Ad.IS
{
    public class AdVideo : global::UnityGame.Ad.AdVideo
    {
        protected override void Start()
        {
            base.Start();
            // Shared by the handlers below. It is reset on open and after close, so a reward from
            // one showing does not carry into the next.
            var isReward = false;
            IronSourceEvents.onRewardedVideoAdRewardedEvent += (IronSourcePlacement placement) =>
            {
                isReward = true;
            };
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += (bool available) =>
            {
                _StreamLoad.Value = available;
            };
            IronSourceEvents.onRewardedVideoAdOpenedEvent += () =>
            {
                isReward = false;
                OpenAd();
            };
            IronSourceEvents.onRewardedVideoAdClosedEvent += () =>
            {
                if (isReward)
                {
                    // Complete runs before CloseAd, so the callback fires before subscribers see
                    // false on the showing stream.
                    Complete();
                }
                CloseAd();
                isReward = false;
            };
            IronSourceEvents.onRewardedVideoAdShowFailedEvent += (IronSourceError e) =>
            {
                CloseAd();
            };
        }

        protected override void ShowAd()
        {
            if (IronSource.Agent.isRewardedVideoAvailable())
            {
                IronSource.Agent.showRewardedVideo();
            }
            else
            {
                // No video is available, so false is pushed at once; the stored callback stays
                // until a later Show replaces it.
                _StreamShowing?.OnNext(false);
            }
        }
    }
}
