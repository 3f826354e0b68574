/*
 * When the CutDisableObject base calls Disable, removes the angle limits of the HingeJoint2D on
 * this GameObject so it swings freely.
 */
using UnityEngine;
using UnityGame.Core;

namespace UnityGame.App.Game.CDO
{
    // アタッチしているHingeJointの非アクティブ処理を行います。

    public class HingeLimit : CutDisableObject
    {
        #region Editor

        #endregion

        #region ObjectPool

        protected override void Disable()
        {
            HingeJoint2D joint = GetComponent<HingeJoint2D>();

            joint.useLimits = false;
        }

        #endregion

        #region Public

        #endregion

        #region Private

        #endregion
    }
}
