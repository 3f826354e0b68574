/*
 * On Disable, switches this GameObject's Rigidbody2D to the inspector-chosen body type. The field
 * defaults to the enum's first value, Dynamic.
 */
using UnityEngine;
using UnityGame.Core;

namespace UnityGame.App.Game.CDO
{
    // アタッチしているRigidBody2Dの非アクティブ処理を行います。

    public class RigidBodyType : CutDisableObject
    {
        #region Editor
        
        [SerializeField]
        private RigidbodyType2D _Type;

        #endregion

        #region ObjectPool

        protected override void Disable()
        {
            Rigidbody2D rigid = GetComponent<Rigidbody2D>();

            rigid.bodyType = _Type;
        }

        #endregion

        #region Public

        #endregion

        #region Private

        #endregion
    }
}
