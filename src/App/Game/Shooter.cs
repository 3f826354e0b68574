/*
 * Drives a slingshot-style knife launcher: dragging sets the knife's angle and a power value,
 * releasing fires it, and a guide line previews the flight. The drag handlers and the LateUpdate
 * step share local state captured in Start: the press point, the power and the current knife. Game
 * status gates input between Play and Clear. The knife count decides whether a new knife appears
 * after a shot or the stage reloads when none remain.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityGame.App.Manager;
using UnityGame.Core;
using UnityGame.Data;
using UnityGame.Touch;

namespace UnityGame.App.Game
{
    public class Shooter : MonoBehaviour
    {
        const float ArrowMaxScaleY = 1.5f;

        [SerializeField]
        DataGame _DataGame = default;
        [SerializeField]
        GameObject _Prefab = default;
        [SerializeField]
        GameObject _Arrow = default;
        [SerializeField]
        LineRenderer _GuideLine = default;

        void Start()
        {
            // Knife waiting to be fired; it becomes null once shot and is replaced after a delay,
            // so drags in between are ignored.
            var knife = Instantiate(_Prefab, transform);
            var pos = Vector2.zero;
            var power = 0f;
            var game = Singleton<GameController>.Instance;
            var isPlayable = false;
            game?.OnStatusObservable()
                .Where(x => x == GameStatus.Play)
                .Subscribe(_ => isPlayable = true);
            game?.OnStatusObservable()
                .Where(x => x == GameStatus.Clear)
                .Subscribe(_ => isPlayable = false);
            knife.transform.localPosition = Vector3.zero;
            GetComponent<IObservableDragStart>().OnDragStart()
                .Where(_ => isPlayable)
                .Where(_ => knife != null)
                .Select(x => (Vector2)x)
                .Subscribe(x => pos = x);
            GetComponent<IObservableDrag>().OnDrag()
                .Where(_ => isPlayable)
                .Where(_ => knife != null)
                .Select(x => (Vector2)x)
                .Subscribe(x =>
                {
                    // Points from the current point back to the press point, so pulling down aims
                    // up. Example: dragging straight down gives v = (0,1), atan2 90°, angle 0;
                    // dragging down-left gives v along (1,1), 45°, angle -45°.
                    var v = (pos - x).normalized;
                    var angle = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg - 90f;
                    // Wraps the -90 shift back into the range -180 to 180.
                    angle += (angle < -180f) ? 360 : 0;
                    angle -= (angle > 180f) ? 360 : 0;

                    if (Mathf.Abs(angle) < _DataGame.Knife.LimitAngle)
                    {
                        knife.transform.rotation = Quaternion.Euler(0f, 0f, angle);
                        _Arrow.transform.rotation = knife.transform.rotation;
                        var distance = Mathf.Abs(Vector2.Distance(pos, x));
                        if (distance - _DataGame.Knife.IgnoreRadius >= 0f)
                        {
                            // InverseLerp clamps to 0..1, so any drag past IgnoreRadius +
                            // MaxDistance gives MaxPower; power spans MinPower to MaxPower and the
                            // arrow's Y scale spans 0.3 to 1.5.
                            var lerp = Mathf.InverseLerp(0f, _DataGame.Knife.MaxDistance, distance - _DataGame.Knife.IgnoreRadius);
                            power = Mathf.Lerp(_DataGame.Knife.MinPower, _DataGame.Knife.MaxPower, lerp);
                        
                            _Arrow.SetActive(true);
                            _Arrow.transform.SetScaleY(Mathf.Lerp(0.3f, ArrowMaxScaleY, lerp));

                            _GuideLine.enabled = true;
                        }
                        else
                        {
                            // Inside the dead zone, or outside the angle limit below, power 0
                            // keeps the release filter from firing.
                            power = 0f;
                            _Arrow.SetActive(false);
                            _GuideLine.enabled = false;
                        }
                    }
                    else
                    {
                        power = 0f;
                        _Arrow.SetActive(false);
                        _GuideLine.enabled = false;
                    }
                });

            var knifeNum = 0;
            var isClear = false;
            // knifeNum holds whatever OnKnifeObservable last emitted when the release handler
            // checks it.
            game?.OnKnifeObservable().Subscribe(x => knifeNum = x);
            game?.OnStatusObservable()
                .Where(x => x == GameStatus.Clear)
                .Subscribe(_ => isClear = true);
            GetComponent<IObservableDragEnd>().OnDragEnd()
                .Where(_ => isPlayable)
                .Where(_ => power > 0f)
                .Where(_ => knife != null)
                .Subscribe(x =>
                {
                    knife.GetComponent<Knife>().Shot(power);
                    knife = null;
                    _Arrow.SetActive(false);
                    _GuideLine.enabled = false;
                    power = 0f;

                    // If knives remain, a new one appears after 0.5 s; otherwise the stage reloads
                    // after 2 s unless it was cleared. AddTo ties both delayed actions to this
                    // component's lifetime.
                    game?.UseKnife();
                    if (knifeNum > 0)
                    {
                        Observable.ReturnUnit()
                            .Delay(TimeSpan.FromSeconds(0.5d))
                            .Subscribe(_ =>
                            {
                                knife = Instantiate(_Prefab, transform);
                                knife.transform.localPosition = Vector3.zero;
                            })
                            .AddTo(this);
                    }
                    else
                    {
                        Observable.ReturnUnit()
                            .Delay(TimeSpan.FromSeconds(2f))
                            .Where(_ => !isClear)
                            .Subscribe(_ => { GetComponentInParent<Scene.Stage>().OnReload(); })
                            .AddTo(this);
                    }
                });

            _Arrow.SetActive(false);

            // 31 slots: the start point plus at most 30 samples at 0.1 s steps up to 3 s.
            const int LinePosNum = 31;
            var guideLinePos = new Vector3[LinePosNum];
            this.LateUpdateAsObservable()
                .Where(_ => power > 0f)
                .Subscribe(_ =>
                {
                    var index = 0;
                    guideLinePos[index++] = transform.position;

                    var force = _Arrow.transform.rotation * Vector3.up * power;
                    var prevPos = transform.position;
                    var isCollision = false;
                    for (var f = 0.1f; f <= 3f && !isCollision; f += 0.1f)
                    {
                        var p = CalcRigidSimulate(transform.position, force, 1f, f);
                        var netLayer = LayerMask.GetMask("Net");
                        // Sweeps a circle of radius 0.1 along each segment against the Net layer
                        // only.
                        var raycast = Physics2D.CircleCast(prevPos, 0.1f, (p - prevPos).normalized, (p - prevPos).magnitude, netLayer);
                        if (raycast.transform != null)
                        {
                            // A rope link ends the preview only if its attribute is Hard; any
                            // other hit on the layer ends it at the hit point.
                            if (raycast.transform.CompareTag(Tag.Game.Rope))
                            {
                                if (raycast.transform.GetComponent<RopeChain>().Attr == RopeAttr.Hard)
                                {
                                    p = raycast.point;
                                    isCollision = true;
                                }
                            }
                            else
                            {
                                p = raycast.point;
                                isCollision = true;
                            }
                        }
                        guideLinePos[index++] = p;
                        prevPos = p;
                    }
                    // Only the first index positions are drawn, so the path stops at the first
                    // blocking hit.
                    _GuideLine.positionCount = index;
                    _GuideLine.SetPositions(guideLinePos);
                });
        }

        /// <summary>
        /// Returns pos + (force/mass)·t + ½·g·t², treating force as an initial velocity. Example:
        /// force (0,10), mass 1, gravity (0,-9.81), t 1 gives pos + (0, 5.095).
        /// </summary>
        Vector3 CalcRigidSimulate(Vector3 pos, Vector3 force, float mass, float time)
        {
            return force / mass * time + (Vector3)Physics2D.gravity * 0.5f * Mathf.Pow(time, 2f) + pos;
        }
    }
}
