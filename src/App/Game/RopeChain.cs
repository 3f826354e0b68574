/*
 * Rope link that reacts to hits by its attribute: a Cut link disables its collider at once and
 * deactivates its object on the next Update, which Rope detects as the cut point; a Hard link
 * zeroes the hit's vitality and marks it Rebound.
 */
using System;
using UnityEngine;
using UnityGame.Core;
using UniRx;
using UniRx.Triggers;

namespace UnityGame.App.Game
{
    public class RopeChain : MonoBehaviour, IHit
    {
        public RopeAttr Attr;
        bool _IsCut = false;

        void Start()
        {
            this.UpdateAsObservable()
                .Where(_ => _IsCut)
                .Subscribe(_ =>
                {
                    gameObject.SetActive(false);
                });
        }

        void IHit.OnHit(HitParam param)
        {
            switch (Attr)
            {
                case RopeAttr.Cut:
                    _IsCut = true;
                    GetComponent<Collider2D>().enabled = false;
                    break;
                case RopeAttr.Hard:
                    param.Vitality = 0;
                    param.Status = HitStatus.Rebound;
                    break;
            }
        }

        int IHit.GetPriority()
        {
            return 0;
        }
    }
}
