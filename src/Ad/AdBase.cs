using UnityEngine;
using UnityEngine.UI;
using System;
namespace UnityGame.Ad
{
    /// <summary>
    /// Banner-style ads share one native slot, tracked by _CurrentInstance. Moving the slot to
    /// another ad type calls ChangeInstance and then reloads; the ad that lost it counts as hidden.
    /// </summary>
    public abstract class AdBase : MonoBehaviour
    {
        protected bool _IsShow;
        protected static AdBase _CurrentInstance;
        private Texture2D _Texture;
        private Rect _TextureRect;
        protected abstract void SetInstance(AdBase instance);
        protected abstract void ShowAd();
        protected abstract void HideAd();
        protected abstract void LoadAd(bool isSetup);
        protected abstract void CreateTexture();

        protected virtual void PostHideAd()
        {
        }

        protected virtual void ChangeInstance()
        {
        }

        protected virtual void Start()
        {
            _IsShow = false;
            SetInstance(this);
            LoadAd(true);
            CreateTexture();
        }

        /// <summary>
        /// Repeated Show calls do nothing until HideBase or LoadBase runs or another type takes the
        /// slot. If another type held the slot, it is swapped and reloaded before showing.
        /// </summary>
        public void ShowBase()
        {
            if (_IsShow)
            {
                return;
            }

            _IsShow = true;
            if (_CurrentInstance != this)
            {
                if (_CurrentInstance != null)
                {
                    _CurrentInstance._IsShow = false;
                }
                _CurrentInstance = this;
                ChangeInstance();
                LoadAd(false);
            }
            ShowAd();
        }

        /// <summary>
        /// Hide is ignored when not shown, so HideAd and PostHideAd run once per show.
        /// </summary>
        public void HideBase()
        {
            if (!_IsShow)
            {
                return;
            }

            _IsShow = false;
            HideAd();
            PostHideAd();
        }

        /// <summary>
        /// Always reloads and then hides, so loading ahead of time never puts an ad on screen and
        /// the next Show shows it.
        /// </summary>
        public void LoadBase()
        {
            if (_CurrentInstance != this)
            {
                if (_CurrentInstance != null)
                {
                    _CurrentInstance._IsShow = false;
                }
                _CurrentInstance = this;
                ChangeInstance();
            }

            LoadAd(false);
            HideAd();
            _IsShow = false;
        }

        protected void CreateTexture(int width, int height, Func<int, int> offset = null)
        {
            // Screen pixels with the origin at the top left: centred across, offset gives y from
            // the height.
            CreateTexture((Screen.width - width) / 2, offset?.Invoke(height) ?? 0, width, height);
        }

        private void CreateTexture(int x, int y, int width, int height)
        {
            _Texture = new Texture2D(width, height);
            _TextureRect = new Rect(x, y, width, height);
        }

        private void OnGUI()
        {
            if (_IsShow && _Texture != null)
            {
                GUI.DrawTexture(_TextureRect, _Texture);
            }
        }
    }
}
