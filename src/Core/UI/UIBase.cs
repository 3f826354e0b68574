using System;
using UnityEngine;
using UniRx;
using UnityGame.App.Manager;

namespace UnityGame.Core.UI
{
    /// <summary>
    /// Base of screens and popups: fades its CanvasGroup in on Open and out on Close.
    /// </summary>
    public class UIBase : MonoBehaviour
    {
        #region Field

        /// <summary>
        /// Length of the open and close animation.
        /// </summary>
        protected const float AnimSec = 0.3f;

        protected PopupParam _PopupParam;

        private Subject<Unit> _OpenStream = new Subject<Unit>();
        private int _TweenId = -1;

        #endregion

        #region Public

        public IObservable<Unit> OnOpen()
        {
            return _OpenStream;
        }

        public void Open(PopupParam param = null)
        {
            _PopupParam = param;
            Fade(1f, true);

            // Emitted on the next frame, so a popup instantiated and opened in the same frame has
            // run its Start and subscribed by then.
            Observable.ReturnUnit()
                .DelayFrame(1)
                .Subscribe(_ => _OpenStream.OnNext(Unit.Default))
                .AddTo(this);
        }

        public void Close()
        {
            Fade(0f, false);
        }

        #endregion

        #region Protected

        protected void PlaySeDecide()
        {
            SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
        }

        #endregion

        #region Private

        /// <summary>
        /// Input is switched at once; only the alpha is animated. A running fade is replaced.
        /// </summary>
        private void Fade(float alpha, bool isInput)
        {
            var cg = GetComponent<CanvasGroup>();
            if (cg == null)
            {
                return;
            }

            cg.interactable = isInput;
            cg.blocksRaycasts = isInput;
            LeanTween.cancel(_TweenId);
            _TweenId = LeanTween.alphaCanvas(cg, alpha, AnimSec).uniqueId;
        }

        #endregion
    }
}
