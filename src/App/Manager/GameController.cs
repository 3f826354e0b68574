/*
 * Holds one stage's run state as UniRx reactive properties and exposes each of them as an
 * observable. Status starts at Init, moves to Play one frame after Start, and switches to Clear
 * once the target list is empty during play. Callers set the knife count, stars and target
 * progress through the Set, Use, Add and Remove methods, and subscribers such as
 * IdentificationManager react to the published values.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityGame.Core;
using UnityGame.Data;
using UniRx;
using UniRx.Triggers;

namespace UnityGame.App.Manager
{
    [DisallowMultipleComponent]
    public class GameController : Singleton<GameController>
    {
        //==================================================
        //
        //  Property
        //
        //==================================================

        private ReactiveProperty<GameStatus> _Status { get; } = new ReactiveProperty<GameStatus>(GameStatus.Init);
        private ReactiveProperty<int> _Star = new ReactiveProperty<int>();
        private ReactiveProperty<int> _KnifeNum = new ReactiveProperty<int>();
        private List<UnityEngine.Object> _Targets = new List<UnityEngine.Object>(); 
        private ReactiveProperty<float> _Progress = new ReactiveProperty<float>();

        public int StageNo { get; set; }

        public int StageOrderNo { get; set; }

        public DataStageConfig Data { get; set; }

        /// <summary>
        /// Counts every AddTarget call and is never lowered, so progress is measured against all
        /// targets registered in this run.
        /// </summary>
        private int _TargetCount = 0; 

        //==================================================
        //
        //  Function
        //
        //==================================================

        private void Start()
        {
            // 初期化処理開始
            _Status
                .Where(s => s == GameStatus.Init)
                .DelayFrame(1)
                .Subscribe(_ => 
                {
                    Debug.Log("GameStatus init");
                    // ReactiveProperty hands its current Init value to this subscriber as soon as
                    // it subscribes in Start, so the switch to Play happens one frame later
                    // without any outside call.
                    _Status.Value = GameStatus.Play;
                });
            
            // 初期化の後にプレイ
            _Status
                .Where(s => s == GameStatus.Play)
                .Subscribe(_ => 
                {
                    Debug.Log("GameStatus Play");
                });

            _Status
                .Where(s => s == GameStatus.GameOver)
                .Subscribe(_ => 
                {
                    Debug.Log("GameStatus GameOver");
                });

            _Status
                .Where(s => s == GameStatus.Clear)
                .Subscribe(_ => 
                {
                    Debug.Log("GameStatus Clear");
                });

            // ターゲットが０になったらクリア
            this.UpdateAsObservable()
                .Where(_ => _Status.Value == GameStatus.Play)
                .Where(_ => _Targets.Count == 0)
                .Take(1)
                .Subscribe(_ => 
                {
                    // This is checked every frame while playing, and Take(1) ends the subscription
                    // after the first Clear. If no target was added before Play, Clear is set on
                    // the first playing frame.
                    _Status.Value = GameStatus.Clear;
                });
        }

        
        #region SystemFlow

        public IObservable<GameStatus> OnStatusObservable()
        {
            return _Status;
        }

        #endregion

        #region Knife

        public void SetKnife(int x)
        {
            _KnifeNum.Value = x;
        }

        public void UseKnife()
        {
            // Clamped at zero, so extra calls when no knives remain leave the count at 0 instead
            // of going negative.
            _KnifeNum.Value = Mathf.Max(0, _KnifeNum.Value - 1);
        }

        public IObservable<int> OnKnifeObservable()
        {
            return _KnifeNum;
        }

        
        #endregion

        #region Star

        public void SetStar(int x)
        {
            _Star.Value = x;
        }

        public IObservable<int> OnStarObservable()
        {
            return _Star;
        }
        #endregion

        #region target

        public void AddTarget(UnityEngine.Object obj)
        {
            _Targets.Add(obj);
            _TargetCount++;
        }
        public void RemoveTarget(UnityEngine.Object obj)
        {
            _Targets.Remove(obj);
            // Example: after four AddTarget calls, removing one gives 1 - 3/4 = 0.25. Removing an
            // object that is not in the list recomputes the same value.
            _Progress.Value = 1f - ( (float)_Targets.Count / _TargetCount );
        }

        public IObservable<float> OnProgressObservable()
        {
            return _Progress;
        }
        #endregion
    }
}
