/*
 * On Disable, sets simulated on this GameObject's Rigidbody2D to the inspector value. The default
 * is true, and unchecking it takes the body out of physics.
 */
using UnityEngine;
using UnityGame.Core;

namespace UnityGame.App.Game.CDO
{
    // アタッチしているRigidBody2Dの非アクティブ処理を行います。

    public class RigidBodySimulated : CutDisableObject
    {
        #region Editor

        [SerializeField]
        private bool _IsSimulated = true;

        #endregion

        #region ObjectPool

        protected override void Disable()
        {
            Rigidbody2D rigid = GetComponent<Rigidbody2D>();

            rigid.simulated = _IsSimulated;
        }

        #endregion

        #region Public

        #endregion

        #region Private

        #endregion
    }
}
