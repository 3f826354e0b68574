/*
 * Makes a board react to a hit by stopping the hitting object and pushing a physics body on the
 * board with the hit's velocity. It reports a fixed priority of 999, against 0 for DeadZone.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityGame.Core;

namespace UnityGame.App.Game
{
    public class Board : MonoBehaviour, IHit
    {
        [SerializeField]
        private float _Angle;

        //==================================================
        //
        //  Serializable
        //
        //==================================================

        [SerializeField]
        private Vector2 _Size = Vector2.zero;

        //==================================================
        //
        //  Function
        //
        //==================================================

        private void Start()
        {
        }

        #region IHit

        void IHit.OnHit(HitParam param)
        {
            param.Vitality = 0;
            param.Status = HitStatus.Stick;

            // GetComponentInChildren checks this object first and then its children; when no
            // Rigidbody2D is found, the null-conditional skips the push.
            GetComponentInChildren<Rigidbody2D>()?.AddForce(param.Velocity, ForceMode2D.Impulse);
        }

        int IHit.GetPriority()
        {
            return 999;
        }

        #endregion
    }
}
