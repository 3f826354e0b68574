/*
 * Scene root that registers its Unity scene name with SceneManager and reacts to the events on the
 * returned stream. On Loaded it raises its camera to the event's priority, fades in its canvas
 * group and sprites, and runs the animation callback when the canvas fade ends. On Showed it
 * restores the camera depth and input, while every other scene switches off its active children.
 * When another scene is hidden it fades out; when it is hidden itself, it reactivates those
 * children. Input is blocked through the EventSystem during transitions, and the scene unregisters
 * itself when it is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;
using UniRx.Triggers;
using System.Collections.Generic;
using System.Linq;
using UnityGame.Extension;
using UnityGame.App.Manager;
using UnityGame.Core;

namespace UnityGame.App.Scene
{
    public class Base : MonoBehaviour
    {
        protected const float FadeSec = 0.5f;
        protected object _Param;
        protected IObservable<SceneParam> _Stream;

        private void Awake()
        {
            var name = this.gameObject.scene.name;
            var scene = SceneManager.Instance;
            var canvas = GetComponentInChildren<Canvas>();
            var cg = canvas?.GetComponent<CanvasGroup>();
            var es = GetComponentInChildren<UnityEngine.EventSystems.EventSystem>();
            var camera = GetComponentInChildren<Camera>();
            // A Camera child is required, because its original depth is read here so that Showed
            // can undo the priority that Loaded set.
            var defaultDepth = camera.depth;

            // Add returns the event stream for this name; the Remove call on destroy undoes the
            // registration.
            _Stream = scene.Add(name);
            // PreLoad is not filtered by name, so every registered scene disables its input while
            // any scene loads. Where(_ => (es)) uses Unity's object test to skip a missing or
            // destroyed EventSystem.
            _Stream
                .Where(x => x.Event == SceneEvent.PreLoad)
                .Where(_ => (es))
                .Subscribe(_ =>
                {
                    es.enabled = false;
                })
                .AddTo(this);
            _Stream
                .Where(x => x.Event == SceneEvent.Loaded)
                .Where(x => x.Name.Equals(name))
                .Subscribe(x =>
                {
                    camera.depth = x.Priority;
                    if (es) es.enabled = false;
                    _Param = x.Param;
                    if (cg != null)
                    {
                        cg.alpha = 0f;
                        // With a canvas group, the callback waits for the 0.5 s fade; without one
                        // it runs at once. Either way the sprites fade on their own tweens.
                        LeanTween.alphaCanvas(cg, 1f, FadeSec).setOnComplete(() =>
                        {
                            x.CallbackAnim?.Invoke();
                        });
                    }
                    else
                    {
                        x.CallbackAnim?.Invoke();
                    }
                    // Only sprites on active objects are found, because GetComponentsInChildren
                    // skips inactive ones by default.
                    GetComponentsInChildren<SpriteRenderer>()
                        .ToList()
                        .ForEach(y =>
                        {
                            LeanTween.alpha(y.gameObject, 1f, FadeSec);
                        });
                })
                .AddTo(this);
            _Stream
                .Where(x => x.Event == SceneEvent.Showed)
                .Where(x => x.Name.Equals(name))
                .Subscribe(x =>
                {
                    camera.depth = defaultDepth;
                    if (es) es.enabled = true;
                })
                .AddTo(this);
            // When another scene finishes showing, this one switches off its active children and
            // remembers them for a later Hide that names it.
            _Stream
                .Where(x => x.Event == SceneEvent.Showed)
                .Where(x => !x.Name.Equals(name))
                .Subscribe(x =>
                {
                    SetActiveChild(false);
                })
                .AddTo(this);
            // The fade-out runs only while input is on, or when there is no EventSystem. Once it
            // disables es, further Hide events for other scenes are ignored until Hidden or Showed
            // turns input back on.
            _Stream
                .Where(x => x.Event == SceneEvent.Hide)
                .Where(x => !x.Name.Equals(name))
                .Where(_ => !es || es.enabled)
                .Subscribe(x =>
                {
                    camera.depth = x.Priority;
                    if (es) es.enabled = false;
                    if (cg != null)
                    {
                        LeanTween.alphaCanvas(cg, 0f, FadeSec).setOnComplete(() =>
                        {
                            x.CallbackAnim?.Invoke();
                        });
                    }
                    else
                    {
                        x.CallbackAnim?.Invoke();
                    }
                    GetComponentsInChildren<SpriteRenderer>()
                        .ToList()
                        .ForEach(y =>
                        {
                            LeanTween.alpha(y.gameObject, 0f, FadeSec);
                        });
                })
                .AddTo(this);
            // A Hide that names this scene passes it the new parameter and reactivates the
            // children that Showed switched off.
            _Stream
                .Where(x => x.Event == SceneEvent.Hide)
                .Where(x => x.Name.Equals(name))
                .Subscribe(x =>
                {
                    _Param = x.Param;
                    SetActiveChild(true);
                })
                .AddTo(this);
            _Stream
                .Where(x => x.Event == SceneEvent.Hidden)
                .Where(x => x.Name.Equals(name))
                .Subscribe(_ =>
                {
                    if (es) es.enabled = true;
                })
                .AddTo(this);
            // Unregisters on destroy; the other subscriptions end through AddTo(this).
            this.OnDestroyAsObservable().Subscribe(_ => 
            {
                scene.Remove(name);
            });
            // Init runs last in Awake, after every subscription exists, so overrides can rely on
            // _Stream being set.
            Init();
        }

        protected virtual void Init()
        {
        }

        /// <summary>
        /// Holds the children that SetActiveChild(false) switched off; only these are turned back
        /// on, so children that were already inactive stay off.
        /// </summary>
        private List<GameObject> _ActiveObjects = new List<GameObject>();
        private void SetActiveChild(bool active)
        {
            if (active)
            {
                _ActiveObjects.ForEach(x =>
                {
                    x.SetActive(true);
                });
                _ActiveObjects.Clear();
                return;
            }
            // Only direct children are checked. A second false call before a true one adds
            // nothing, because those children are already inactive.
            foreach (Transform x in this.gameObject.transform)
            {
                if (x.gameObject.activeSelf)
                {
                    _ActiveObjects.Add(x.gameObject);
                }
            }
            _ActiveObjects.ForEach(x =>
            {
                x.SetActive(false);
            });
        }

        protected void PlaySe()
        {
            // Plays the Decide sound effect, and does nothing when SoundManager has no instance.
            SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
        }
    }
}
