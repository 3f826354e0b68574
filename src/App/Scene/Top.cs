/*
 * Title screen. On the very first boot, Init sends the player straight into the first stage. Start
 * wires the start button to the stage select scene and the random button to a randomly chosen
 * stage.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityGame.Core;
using UnityGame.App.Manager;
using UnityGame.Data;
using UnityGame.Utility;

namespace UnityGame.App.Scene
{
	/// <summary>
    /// Topシーン
    /// </summary>
    public class Top : Base
    {
		/// <summary>
		/// ステージのデータ
		/// </summary>
		[SerializeField]
		DataStage _DataStage;

		/// <summary>
		/// スタートボタン
		/// </summary>
		[SerializeField]
		Button _BtnStart;

		/// <summary>
		/// ランダムボタン
		/// </summary>
		[SerializeField]
		Button _BtnRandom;

		#region protected

        /// <summary>
        /// 初期化
        /// </summary>
        protected override void Init()
        {
            base.Init();

            // Order must hold at least one stage, because First throws on an empty sequence.
            var firstStage = _DataStage.Order.First();

            //カジュアルユーザー対策.
            if (!SaveManager.Instance.Config.IsFirstBoot)
            {
                // The flag is set and saved before the scene change, so later launches stay on
                // this screen.
                SaveManager.Instance.Config.IsFirstBoot = true;
                SaveManager.Instance.Save();

                Singleton<SceneManager>.Instance.Change(firstStage.StageName ?? "", true);

                //first
                AdbrixUtility.SendFirstTime($"startup");
            }
        }

		#endregion

        #region MonoBehaviour
        // Start is called before the first frame update
        void Start()
        {
            _BtnStart.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    Singleton<SceneManager>.Instance.Change(nameof(Select), true);
                    PlaySe();
                });

            _BtnRandom.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    var scene = Game.RandomJumpUtil.GetRandomStageName(_DataStage);
                    // A null or empty name leaves the player on this screen with no sound played.
                    if (!string.IsNullOrEmpty(scene))
                    {
                        Singleton<SceneManager>.Instance.Change(scene, true);
                        PlaySe();
                    }
                });
        }
        #endregion
    }
}
