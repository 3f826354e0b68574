/*
 * Interstitial base. The last instance to start is reached through static Show, which pushes true
 * on the showing stream and then asks the subclass to show. Subclasses call OpenAd and CloseAd
 * from their SDK events to pause and resume background music, and CloseAd pushes false.
 */
using UnityEngine;
using System;
using UniRx;
using UnityGame.App.Manager;
using UnityGame.Utility;

namespace UnityGame.Ad
{
    public abstract class AdInterstitial : MonoBehaviour
    {
		protected Subject<bool> _StreamShowing = new Subject<bool>();

        private static AdInterstitial _Instance;
        protected abstract void ShowAd();

        protected virtual void Start()
        {
            _Instance = this;
        }

        public static void Show()
        {
            _Instance?._StreamShowing?.OnNext(true);
            _Instance?.ShowAd();
        }

        protected void OpenAd()
        {
            SoundManager.Instance?.PauseBgm();
        }

        protected void CloseAd()
        {
            SoundManager.Instance?.ResumeBgm();
            _StreamShowing?.OnNext(false);
        }

        public static IObservable<bool> OnStreamShowing()
        {
            // Null until an instance has started, so a caller that subscribes earlier gets no
            // stream.
            return _Instance?._StreamShowing;
        }
    }
}
