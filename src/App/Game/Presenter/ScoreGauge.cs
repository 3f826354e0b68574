/*
 * Star-rating gauge. The star stream sets the star count and enables that many star images. Each
 * knife update tweens the slider into the current star's third of the gauge. star is a captured
 * local, so the star stream must emit before a knife value for that value to use the right band.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGame.Core;
using UnityGame.App.Manager;
using System.Collections.Generic;
using UniRx;

namespace UnityGame.App.Game.Presenter
{
    public class ScoreGauge : MonoBehaviour
    {
        #region Editor

        [SerializeField]
        private Slider _Gauge;

        [SerializeField]
        private List<Image> _Stars;

        #endregion

        #region UnityCallback

        private void Start()
        {
            GameController game = Singleton<GameController>.Instance;

            int star = 0;

            game.OnStarObservable()
                .Subscribe
                (
                    n =>
                    {
                        star = n;

                        // Enables the first n star images.
                        _Stars.ForEach(x => x.enabled = (_Stars.IndexOf(x) < n));
                    }
                );

            float baseGauge = 1F / 3F;
            int uniqueId = -1;

            game.OnKnifeObservable()
                .Subscribe
                (
                    x =>
                    {
                        var data = game.Data;

                        // KnifeNum minus the streamed knife value.
                        int now = data.KnifeNum - x;

                        // Each star owns a third of the gauge. Three stars start at 2/3, and zero
                        // stars give a target of exactly 0.
                        float gauge = baseGauge * (star - 1);
                        float rate = 0F;

                        switch (star)
                        {
                            case 3:
                                // Example: StarNum[0] is 4 and now is 1, so rate is 0.25 and the
                                // target is 2/3 + 0.75/3, about 0.917.
                                rate = Mathf.InverseLerp(0F, data.StarNum[0], now);
                                break;
                            case 2:
                                rate = Mathf.InverseLerp(data.StarNum[0], data.StarNum[1], now);
                                break;
                            case 1:
                                rate = Mathf.InverseLerp(data.StarNum[1], data.KnifeNum, now);
                                break;
                        }

                        // Cancels the previous tween by its id; the first call uses -1. Keeping
                        // the id prevents two tweens from writing the slider.
                        LeanTween.cancel(uniqueId);
                        uniqueId = LeanTween.value(_Gauge.value, gauge + (1F - rate) * baseGauge, 0.3F)
                                        .setOnUpdate(v => _Gauge.value = v)
                                        .uniqueId;
                    }
                );
        }

        #endregion

        #region Public

        #endregion

        #region Private

        #endregion
    }
}
