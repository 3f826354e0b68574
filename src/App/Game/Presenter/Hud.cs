/*
 * In-game HUD that shows the stage order number and the knife count. Back and retry go to the
 * parent Stage only while the game is in Play. The HUD closes 1 s after Clear.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGame.Core;
using UnityGame.Core.UI;
using UnityGame.Utility;
using UnityGame.App.Manager;
using UnityGame.App.Scene;
using UniRx;
using System;

namespace UnityGame.App.Game.Presenter
{
    public class Hud : UIBase
    {
        #region Editor

        [SerializeField]
        private Button _BtnRetry;
        [SerializeField]
        private Button _BtnBack;
        [SerializeField]
        private Text _TextStageNo;
        [SerializeField]
        private Text _TextKnifeNum;

        [SerializeField]
        private GameObject _TextGood;

        #endregion

        #region UnityCallback

        private void Start()
        {
            GameController game = Singleton<GameController>.Instance;

            Stage stage = GetComponentInParent<Stage>();

            // Updated by the status stream. A click is ignored unless the latest status was Play.
            bool isPlayable = false;

            _BtnBack.OnClickAsObservable()
                .Where(_ => isPlayable)
                    .Subscribe(_ => stage.OnBack());

            _BtnRetry.OnClickAsObservable()
                .Where(_ => isPlayable)
                    .Subscribe(_ => stage.OnReload());

            // Replaces {x} in the Game1 text with the stage order number padded to two digits, so
            // 3 becomes "03".
            _TextStageNo.text = TextData.Get("Game1").Replace("{x}", $"{game.StageOrderNo:00}");

            // Shows each emitted knife value as plain text.
            game?.OnKnifeObservable()
                .Subscribe(x => _TextKnifeNum.text = $"{x}");

            game?.OnStatusObservable()
                .Where(x => x == GameStatus.Clear)
                .Delay(TimeSpan.FromSeconds(1D))
                .Subscribe(_ => Close())
                .AddTo(this);

            game?.OnStatusObservable()
                .Subscribe(x => isPlayable = (x == GameStatus.Play));
        }

        #endregion

        #region Public

        #endregion

        #region Private

        #endregion
    }
}
