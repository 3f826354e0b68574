/*
 * Game-specific popup manager: it exposes the shared PopupSystem singleton as UIManager, destroys
 * duplicate objects, and offers a one-string Show so a popup can be opened from a UnityEvent set
 * in the Inspector.
 */
using System;
using UnityEngine;
using UnityGame.Core;
using UnityGame.Core.UI;
using UniRx;

namespace UnityGame.App.Manager
{
    /// <summary>
    /// ポップアップシステムのExtensionクラス
    /// </summary>
    [DisallowMultipleComponent]
    public class UIManager : PopupSystem
    {
        //==================================================
        //
        //  Property
        //
        //==================================================

        public static UIManager Instance { get { return (UIManager)Core.Singleton<PopupSystem>.Instance; } }

        private void Awake()
        {
            // マルチ発生は不許可
            if(Instance != this)
            {
                UnityEngine.Object.Destroy(gameObject);
            }
        }

        //==================================================
        //
        //  Function
        //
        //==================================================

        private void Start()
        {
        }

        public void ShowFromInspector(string nameUI)
        {
            // Passes null for Show's second argument, since an Inspector event can supply only the
            // name.
            Show( nameUI,null );
        }
    }
}
