/*
 * Drives a meter sprite's height from the game's progress stream. Each positive value tweens the
 * SpriteRenderer size toward it over 0.5 s.
 */
using UnityEngine;
using UnityGame.Core;
using UnityGame.App.Manager;
using UniRx;

namespace UnityGame.App.Game.Presenter
{
    public class Mixer : MonoBehaviour
    {
        #region Editor

        [SerializeField]
        private SpriteRenderer _Meter;

        #endregion

        #region UnityCallback

        private void Start()
        {
            GameController game = Singleton<GameController>.Instance;

            game?.OnProgressObservable()
                .Where(x => x > 0F)
                .Subscribe(x =>
                {
                    const float fInterval = 0.5F;

                    // Cancels the tween still running on this object, so a new value continues
                    // from the current height instead of competing.
                    LeanTween.cancel(gameObject);
                    LeanTween.value(gameObject, _Meter.size.y, x, fInterval)
                        .setOnUpdate(v => _Meter.SetSizeY(v));

                });

            // The meter starts at zero height.
            _Meter.SetSizeY(0f);
        }

        #endregion

        #region Public

        #endregion

        #region Private

        #endregion
    }
}
