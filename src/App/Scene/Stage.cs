/*
 * Runs one stage scene. Start finds this scene's entry in DataStage.Order by name, gives the game
 * controller the stage number and its 1-based order, loads the matching config, and keeps the star
 * rating in step with the knife count. On clear it saves the result and unlocks the next stage.
 * Reload, Back and Next come from the public button methods through one throttled subject. Start,
 * retry and clear analytics events are sent along the way.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using UnityGame.Core;
using UnityGame.App.Manager;
using UnityGame.Data;
using UnityGame.Utility;

namespace UnityGame.App.Scene
{
    /// <summary>
    /// ステージ
    /// </summary>
    public class Stage : Base
    {
		/// <summary>
		/// ステージのデータ
		/// </summary>
		[SerializeField]
		DataStage _DataStage;

        /// <summary>
        /// アクション
        /// </summary>
        Subject<Action> _Action = new Subject<Action>();

		/// <summary>
		/// リトライしたかどうか
		/// </summary>
		static bool _IsRetry = false;

        /// <summary>
        /// 各アクション
        /// </summary>
        enum Action
        {
			/// <summary>
			/// リロード
			/// </summary>
			Reload,

			/// <summary>
			/// 処理中断して戻る
			/// </summary>
			Back,

			/// <summary>
			/// 次のステージ開始
			/// </summary>
			Next,
        }

        //=========================================
        // functions of MonoBehaviour
        //=========================================
        // Start is called before the first frame update
        void Start()
        {
            var sceneName = gameObject.scene.name;
            // If no Order entry has this scene's name, stageNo becomes 0 and stageIndex becomes
            // -1, which makes StageOrderNo 0.
            var mst = _DataStage.Order.FirstOrDefault(x => x.StageName.Equals(sceneName));
            var stageNo = mst != null ? mst.StageNo : 0;
            var stageIndex = _DataStage.Order.IndexOf(mst);

            Singleton<GameController>.Instance.StageNo = stageNo;
            Singleton<GameController>.Instance.StageOrderNo = stageIndex + 1;

            // All three actions share one throttled stream, so a second press within 0.1 s of the
            // first is dropped, whatever its action.
            var action = _Action.ThrottleFirst(System.TimeSpan.FromSeconds(0.1f));
            //ステージリロード
            action.Where(x => x == Action.Reload)
                .Subscribe(_ =>
                {
                    Singleton<SceneManager>.Instance?.Reload();
                });

            //ステージ選択画面に戻る
            action.Where(x => x == Action.Back)
                .Subscribe(_ =>
                {
                    Singleton<SceneManager>.Instance?.Change(nameof(Select), true);
                });

            //次のステージを開始
            action.Where(x => x == Action.Next)
                .Subscribe(_ =>
                {
                    Singleton<SceneManager>.Instance.Change(_DataStage.Order[stageIndex + 1].StageName ?? "", true);
                });

            // The resource name comes from the stage number, so stage 12 loads "Stage12".
            var data = Resources.Load<DataStageConfig>($"Stage{stageNo}");
            Singleton<GameController>.Instance.Data = data;

            var currentKnifeNum = data.KnifeNum;
            var star = 1;
            Singleton<GameController>.Instance?.SetKnife(currentKnifeNum);
            Singleton<GameController>.Instance?.SetStar(3);
            Singleton<GameController>.Instance?.OnKnifeObservable()
                .Subscribe(x =>
                {
                    currentKnifeNum = x;
                    // kazu is the number of knives used so far. With KnifeNum 10 and StarNum {3,
                    // 6}: 8 left means 2 used and 3 stars, 5 left gives 2 stars, and 2 left gives
                    // 1 star.
                    var kazu = data.KnifeNum - currentKnifeNum;

                    // 評価を決める
                    if (kazu <= data.StarNum[0])
                    {
                        star = 3;
                    }
                    else if (kazu <= data.StarNum[1])
                    {
                        star = 2;
                    }
                    else
                    {
                        star = 1;
                    }

                    Singleton<GameController>.Instance?.SetStar(star);
                });

            //ゲームをクリアした
            Singleton<GameController>.Instance?.OnStatusObservable()
                .Where(x => x == GameStatus.Clear)
                .Subscribe(_ =>
                {
                    //クリア状況を更新
                    var stageData = SaveManager.Instance.GetStageData(stageNo);
                    stageData.IsClear = true;
                    // Max keeps the best rating across replays.
                    stageData.Star = Mathf.Max(stageData.Star, star);

                    //次のステージを解放
                    var nextNo = 0;
                    // The next stage is the following entry in Order. After the last entry it is
                    // one past the highest StageNo.
                    if (stageIndex + 1 < _DataStage.Order.Count)
                    {
                        nextNo = _DataStage.Order[stageIndex + 1].StageNo;
                    }
                    else
                    {
                        nextNo = _DataStage.Order.Max(x => x.StageNo) + 1;
                    }

                    // A nextNo of 0 unlocks nothing.
                    if (nextNo > 0)
                    {
                        SaveManager.Instance.GetStageData(nextNo).IsRelease = true;
                    }

                    SaveManager.Instance.Save();

                    //clear
                    if (Singleton<GameController>.Instance.StageOrderNo <= 300)
                    {
                        AdbrixUtility.SendFirstTime($"clear_{Singleton<GameController>.Instance.StageOrderNo}");
                    }

                    AdbrixUtility.SendRetention($"clear_{Singleton<GameController>.Instance.StageOrderNo}");
                });

			// _IsRetry is static, so it outlives the reloaded scene. The new Start skips the start
			// events once and then clears the flag.
			if (!_IsRetry)
			{
                //start
                if (Singleton<GameController>.Instance.StageOrderNo <= 300)
                {
                    AdbrixUtility.SendFirstTime($"start_{Singleton<GameController>.Instance.StageOrderNo}");
                }

                AdbrixUtility.SendRetention($"start_{Singleton<GameController>.Instance.StageOrderNo}");
			}

			_IsRetry = false;
        }

        #region Public

        /// <summary>
        /// Queues a reload, marks it as a retry for the next Start, and sends the retry events.
        /// </summary>
        public void OnReload()
        {
			_Action.OnNext(Action.Reload);
			_IsRetry = true;

            //retry
            if (Singleton<GameController>.Instance.StageOrderNo <= 300)
            {
                AdbrixUtility.SendFirstTime($"retry_{Singleton<GameController>.Instance.StageOrderNo}");
            }

            AdbrixUtility.SendRetention($"retry_{Singleton<GameController>.Instance.StageOrderNo}");
        }

        public void OnBack()
        {
            _Action.OnNext(Action.Back);
        }

        public void OnNext()
        {
            _Action.OnNext(Action.Next);
        }

        #endregion
    }
}
