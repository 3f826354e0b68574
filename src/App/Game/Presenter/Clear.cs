/*
 * Clear result panel. It opens 1.5 s after the game reports Clear and wires back, next and retry
 * to the parent Stage. It also records earned stars in each star Image's enabled flag. On opening,
 * the earned stars pop in with a scale tween and each spawns a star prefab, and a rectangle ad is
 * shown. The ad is hidden when the panel is destroyed. Opening reads the enabled flags, so the
 * star count must be emitted before the panel opens.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGame.Core;
using UnityGame.Core.UI;
using UnityGame.Data;
using UnityGame.App.Manager;
using UnityGame.App.Scene;
using UniRx;
using UniRx.Triggers;
using System;
using UnityGame.Ad;

namespace UnityGame.App.Game.Presenter
{
    public class Clear : UIBase
    {
        #region Editor

        [SerializeField]
        private GameObject _PrefabStar;

        [SerializeField]
        private DataStage _DataStage;
        [SerializeField]
        private Button _BtnBack;
        [SerializeField]
        private Button _BtnNext;
        [SerializeField]
        private Button _BtnRetry;
        [SerializeField]
        private System.Collections.Generic.List<Image> _Stars;

        #endregion

        #region UnityCallback

        private void Start()
        {
            GameController game = Singleton<GameController>.Instance;

            // AddTo ends the subscription with this object, so Open never fires after destruction.
            game?.OnStatusObservable()
                .Where(x => x == GameStatus.Clear)
                .Delay(TimeSpan.FromSeconds(1.5D))
                .Subscribe(_ => Open())
                .AddTo(this);

            Stage stage = GetComponentInParent<Stage>();

            _BtnBack.OnClickAsObservable()
                .Subscribe(_ => stage.OnBack());

            _BtnNext.OnClickAsObservable()
                .Subscribe(_ => stage.OnNext());

            _BtnRetry.OnClickAsObservable()
                .Subscribe(_ => stage.OnReload());

            // FindIndex returns -1 when the stage is absent. Next is disabled only on the last
            // entry, for example when order is Count - 1, order + 1 equals Count.
            int order = _DataStage.Order.FindIndex(x => x.StageNo == game.StageNo);

            _BtnNext.interactable = order + 1 < _DataStage.Order.Count;

            game?.OnStarObservable()
                .Subscribe
                (
                    x => _Stars.ForEach
                    (
                        y =>
                        {
                            int i = _Stars.IndexOf(y);

                            // Star i (zero-based) shows when the count exceeds i, so a count of 2
                            // enables the first two.
                            y.enabled = (x > i);
                        }
                    )
                );


            OnOpen()
                .Subscribe(_ =>
                {
                    const float animScale = 3F;
                    const float animSec = 0.5F;
                    const float delayInterval = 0F;
                    const float delayStarSec = 0.15F;

                    _Stars.ForEach(x =>
                    {
                        int i = _Stars.IndexOf(x);

                        // Every star starts hidden. Only earned ones are reactivated when their
                        // tween starts, so unearned stars stay hidden.
                        x.gameObject.SetActive(false);

                        if (x.enabled)
                        {
                            x.transform.localScale = Vector3.one * animScale;

                            // Scales from 3 down to 1 over 0.5 s. Because delayInterval is 0,
                            // every earned star starts after the same delay.
                            LeanTween.scale(x.gameObject, Vector3.one, animSec)
                                    .setDelay(AnimSec + i * delayInterval)
                                    .setEaseOutQuart()
                                    .setOnStart(() =>
                                    {
                                        x.gameObject.SetActive(true);

                                        // Spawns the star prefab at the star 0.15 s into its
                                        // tween. AddTo stops the spawn if the panel is destroyed
                                        // first.
                                        Observable.ReturnUnit()
                                                .Delay(TimeSpan.FromSeconds(delayStarSec))
                                                .Subscribe(__ => Instantiate(_PrefabStar, x.transform.position, Quaternion.identity))
                                                .AddTo(this);
                                    });
                        }
                    });


                    // Cancels the star tweens on destroy so their callbacks don't act on destroyed
                    // images.
                    this.OnDestroyAsObservable()
                        .Subscribe(__ => _Stars.ForEach(x => LeanTween.cancel(x.gameObject)));

                    AdRectangle.Show();
                });


            // Registered apart from OnOpen, so Hide runs on destroy even if the panel never
            // opened.
            this.OnDestroyAsObservable()
                .Subscribe(_ => AdRectangle.Hide());
        }

        #endregion

        #region Public

        #endregion

        #region Private

        #endregion
    }
}
