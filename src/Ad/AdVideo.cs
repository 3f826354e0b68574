/*
 * Rewarded-video base. Static Show stores the caller's callback, pushes true on the showing stream
 * and asks the subclass to show, and it does nothing before an instance has started. Subclasses
 * report availability through _StreamLoad, call OpenAd and CloseAd around playback, and call
 * Complete when a reward is earned, which runs the stored callback.
 */
using System;
using UniRx;

using UnityEngine;
using UnityEngine.Events;
using UnityGame.App.Manager;

namespace UnityGame.Ad
{
    public abstract class AdVideo : MonoBehaviour
    {
        protected ReactiveProperty<bool> _StreamLoad = new ReactiveProperty<bool>();
        protected Subject<bool> _StreamShowing = new Subject<bool>();

        private static AdVideo _Instance;
        private UnityAction _CompleteCallback;
        protected abstract void ShowAd();

        protected virtual void Start()
        {
            _Instance = this;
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

        /// <summary>
        /// The callback is cleared after it runs, so a second Complete for the same showing does
        /// nothing; a new Show replaces any callback that never ran.
        /// </summary>
        protected void Complete()
        {
            if (_CompleteCallback != null)
            {
                _CompleteCallback();
                _CompleteCallback = null;
            }
        }

        public static void Show(UnityAction cb)
        {
            if (_Instance == null)
            {
                return;
            }

            _Instance._StreamShowing?.OnNext(true);
            _Instance._CompleteCallback = cb;
            _Instance.ShowAd();
        }

        public static IObservable<bool> OnStream()
        {
            if (_Instance == null) return null;
            return _Instance._StreamLoad;
        }

        public static IObservable<bool> OnStreamShowing()
        {
            return _Instance?._StreamShowing;
        }
    }
}
