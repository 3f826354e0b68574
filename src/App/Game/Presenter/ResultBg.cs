/*
 * Result background that sizes itself like Bg. One second after Clear, it fades its SpriteRenderer
 * alpha from 0 to 1 over 0.5 s.
 */
using UnityEngine;
using UnityGame.Core;
using UnityGame.App.Manager;
using UnityGame.App.Scene;
using UniRx;
using System;

namespace UnityGame.App.Game.Presenter
{
    public class ResultBg : Bg
    {
        #region Editor

        #endregion

        #region UnityCallback

        protected override void Start()
        {
            // Required so the aspect sizing in Bg still runs.
            base.Start();

            SpriteRenderer sr = gameObject.GetSpriteRenderer();

            GameController game = Singleton<GameController>.Instance;

            game?.OnStatusObservable()
                .Where(x => x == GameStatus.Clear)
                .Delay(TimeSpan.FromSeconds(1D))
                .Subscribe(_ =>
                {
                    const float fInterval = 0.5F;

                    // The alpha drops to 0 on the first update and then rises, whatever the
                    // sprite's alpha was before.
                    LeanTween.value(0F, 1F, fInterval)
                            .setOnUpdate(x => sr.SetColorA(x));
                })
                .AddTo(this);
        }

        #endregion

        #region Public

        #endregion

        #region Private

        #endregion
    }
}
