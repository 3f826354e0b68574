/*
 * Handles a knife hit on the windmill. It zeroes the hit's vitality and marks it as stuck. It then
 * pushes the windmill body with the hit velocity at the contact point, making it spin.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityGame.App.Game
{
    public class Windmill : MonoBehaviour, IHit
    {
        #region Editor

        [SerializeField]
        private Vector2 _Size = Vector2.zero;
        [SerializeField]
        private float _Angle;
        [SerializeField]
        private List<SpriteRenderer> _Boards;
        [SerializeField]
        private Rigidbody2D _Rigid;

        #endregion

        #region UnityCallback

        private void Start()
        {

        }

        #endregion

        #region IHit

        void IHit.OnHit(HitParam param)
        {
            param.Vitality = 0;
            param.Status = HitStatus.Stick;
            // Applying the impulse at the contact point rather than the centre creates torque as
            // well as force.
            _Rigid.AddForceAtPosition(param.Velocity, param.Pos, ForceMode2D.Impulse);
        }

        int IHit.GetPriority()
        {
            // 999, against 0 for Target.
            return 999;
        }

        #endregion

        #region Public

        #endregion

        #region Private

        #endregion
    }
}
