/*
 * Hit target that stops whatever strikes it: each hit zeroes vitality, sets StickDissapear and
 * emits on the cut stream if anything has subscribed. Only the first hit, through Take(1),
 * disables the collider and fades the sprite's alpha from 1 to 0 over 0.5 seconds.
 */
using System;
using UniRx;
using UnityEngine;
using UnityGame.Core;

namespace UnityGame.App.Game
{
    public class Sponge : MonoBehaviour, IHit, ICut
    {
        [SerializeField]
        float _Angle = default;
        [SerializeField]
        Vector2 _Size = Vector2.zero;

        Subject<Unit> _Stream = new Subject<Unit>();
        Subject<GameObject> _StreamCut = null;

        void Start()
        {
            var sr = GetComponentInChildren<SpriteRenderer>();
            var collider = GetComponentInChildren<Collider2D>();
            _Stream
                .Take(1)
                .Subscribe(_ =>
                {
                    collider.enabled = false;
                    LeanTween.value(sr.gameObject, 1f, 0f, 0.5f)
                        .setOnUpdate(x => { sr.SetColorA(x); });
                });
        }

        void IHit.OnHit(HitParam param)
        {
            param.Vitality = 0;
            param.Status = HitStatus.StickDissapear;
            _Stream?.OnNext(Unit.Default);
            _StreamCut?.OnNext(gameObject);
        }

        IObservable<GameObject> ICut.OnCutObservable()
        {
            return _StreamCut ?? (_StreamCut = new Subject<GameObject>());
        }

        int IHit.GetPriority()
        {
            // Returns 999, compared with 0 for RopeChain.
            return 999;
        }
    }
}
