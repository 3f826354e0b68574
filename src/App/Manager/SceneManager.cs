/*
 * Tracks which scene names are registered and drives scene changes through Unity's SceneManager,
 * announcing each step on a shared stream. Add registers a name and returns that stream. Change
 * either loads an unregistered scene (PreLoad, then Loaded) or returns to a registered one (Hide).
 * In both cases the change finishes only when a listener invokes the CallbackAnim it received,
 * which then emits Showed or Hidden on both streams. Back and Reload are shortcuts built on the
 * same events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityGame.Core;
using UnityEngine.Events;
using UniRx;

namespace UnityGame.App.Manager
{
    /*
    Loadedは読み終わって始める時
    Showedはアニメーションが終わって終了する時
    */
    public class SceneParam
    {
        //==================================================
        //
        //  property
        //
        //==================================================

        public SceneEvent Event { get; set; }
        public string Name { get; set; }
        public int Priority { get; set; }
        /// <summary>
        /// Listeners must call this to complete the change; until they do, neither Showed nor
        /// Hidden is sent and no scene is unloaded.
        /// </summary>
        public UnityAction CallbackAnim { get; set; }
        public object Param { get; set; }
    }

    public class SceneManager : Singleton<SceneManager>
    {
        //==================================================
        //
        //  property
        //
        //==================================================
        private List<string> _SceneList = new List<string>();
        public string ActiveName { get { return _ActiveName; } }

        //==================================================
        //
        //  member
        //
        //==================================================
        private Subject<SceneParam> _StreamScene;
        /// <summary>
        /// Created only by OnChangeScene, so events sent before anyone asks for it are dropped by
        /// the null-conditional calls. Neither subject replays past events to late subscribers.
        /// </summary>
        private Subject<SceneParam> _StreamChangeScene;

        //==================================================
        //
        //  block
        //
        //==================================================

        private string _ActiveName;

        private void Awake()
        {
            if(Instance != this)
            {
                Destroy(gameObject);
                return;
            }
        }

        //==================================================
        //
        //  function
        //
        //==================================================

        // 生成する前に呼び出しして出力先を指定
        public IObservable<SceneParam> Add(string name)
        {
            _SceneList.Add(name);

            if(string.IsNullOrEmpty(_ActiveName))
            {
                // Only the first name ever added becomes active here; later names become active
                // through Change.
                _ActiveName = name;
            }

            // Every caller shares one subject, created on the first Add, so events raised before
            // any Add go nowhere.
            return _StreamScene ?? (_StreamScene = new Subject<SceneParam>());
        }

        public void Remove(string name)
        {
            _SceneList.Remove(name);
        }

        public bool IsExist(string name)
        {
            return _SceneList.Any( x => x.Equals( name ) );
        }

        public void Change(string name, bool isSingle ,object param = null)
        {
            // Set before loading starts, so Reload and ActiveName already point at the target
            // while its load is still running.
            _ActiveName = name;

            if(!_SceneList.Any( x => x.Equals( name ) ))
            {
                // ロードイベント
                _StreamScene?.OnNext(new SceneParam{Event = SceneEvent.PreLoad, Name = name});

                UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(name, isSingle ? LoadSceneMode.Single : LoadSceneMode.Additive)
                    .AsObservable ()
                    .Subscribe ( __ => 
                    {
                        // 準備が終わったよって報知
                        _StreamScene?.OnNext(new SceneParam{Event = SceneEvent.Loaded, Name = name, Priority = _SceneList.Count, Param = param, CallbackAnim = () => 
                        {
                            var p = new SceneParam{Event = SceneEvent.Showed, Name = name};
                            _StreamScene?.OnNext(p);
                            _StreamChangeScene?.OnNext(p);

                            if(isSingle)
                            {
                                Enumerable.Range(0,UnityEngine.SceneManagement.SceneManager.sceneCount-1)
                                    .Select ( x => UnityEngine.SceneManagement.SceneManager.GetSceneByName (_SceneList[x]))
                                    .Where ( x => !x.name.Equals(name))
                                    .ToList()
                                    .ForEach ( x => UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(x.name));
                            }
                        }});
                    });
            }
            else
            {
                // 遷移前イベント
                _StreamScene?.OnNext(new SceneParam{Event = SceneEvent.Hide, Name = name, Priority = _SceneList.Count, Param = param, CallbackAnim = () => 
                {
                    // Example: with Title, Menu and Stage registered, changing to Title gives no =
                    // 0 and unloads Menu and Stage. The names stay in the list until Remove is
                    // called.
                    int no = _SceneList.IndexOf(name);

                    // 消す
                    Enumerable.Range(no + 1, _SceneList.Count - (no+1))
                        .Select ( x => _SceneList[x])
                        .ToList()
                        .ForEach ( x => UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(x));

                    var p = new SceneParam{Event = SceneEvent.Hidden, Name = name};
                    _StreamScene?.OnNext(p);
                    _StreamChangeScene?.OnNext(p);
                }});
            }
        }

        public void Reload()
        {
            // Reloads the active scene in Single mode and sends only Showed, with no PreLoad,
            // Loaded or CallbackAnim step.
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(_ActiveName, LoadSceneMode.Single)
                .AsObservable ()
                .Subscribe ( _ => 
                {
                    var p = new SceneParam{Event = SceneEvent.Showed, Name = _ActiveName};
                    _StreamScene?.OnNext(p);
                    _StreamChangeScene?.OnNext(p);
                });
        }

        public void Back()
        {
            if(_SceneList.Count > 1)
            {
                // Goes to the second-to-last registered name as an additive change. With Title,
                // Menu and Stage registered that is Menu, which takes the Hide path and unloads
                // Stage. With fewer than two names, nothing happens.
                Change(_SceneList[_SceneList.Count - 2], false);
            }
        }

        public IObservable<SceneParam> OnChangeScene ()
        {
            return _StreamChangeScene ?? (_StreamChangeScene = new Subject<SceneParam>());
        }
    }
}
