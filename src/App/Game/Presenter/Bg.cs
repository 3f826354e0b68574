/*
 * Stretches the background SpriteRenderer along one axis to match the screen aspect.
 */
using UnityEngine;
using UnityGame.Core;
using UnityGame.Utility;

namespace UnityGame.App.Game.Presenter
{
    public class Bg : MonoBehaviour
    {
        #region Editor

        #endregion

        #region UnityCallback

        /// <summary>
        /// Tall screens scale the height by ScalingAspect2, and others scale the width by
        /// ScalingAspect. Subclasses such as ResultBg must call this method.
        /// </summary>
        protected virtual void Start()
        {
            SpriteRenderer sr = GetComponent<SpriteRenderer>();

            if (ScreenUtility.IsVerticallyLong())
                sr.SetSizeY(sr.size.y * ScreenUtility.ScalingAspect2());
            else
                sr.SetSizeX(sr.size.x * ScreenUtility.ScalingAspect());
        }

        #endregion

        #region Public

        #endregion

        #region Private

        #endregion
    }
}
