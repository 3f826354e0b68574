/*
 * Medium-rectangle ad type on AdBase's shared slot. Static Show, Hide and Load reach the
 * registered instance, but each returns at once when ScreenUtility reports an iPhone 4. The 300 by
 * 250 placeholder is centred across and aligned to the bottom, and it is raised by the safe-area
 * footer margin on vertically long screens.
 */
using UnityEngine;
using UnityGame.Ad;
using UnityGame.Utility;
namespace UnityGame.Ad
{
    public abstract class AdRectangle : AdBase
    {
        private static AdBase _Instance;
        protected override void SetInstance(AdBase instance)
        {
            _Instance = instance;
        }

        public static void Show()
        {
            if (ScreenUtility.IsIphone4())
            {
                return;
            }
            _Instance?.ShowBase();
        }

        public static void Hide()
        {
            if (ScreenUtility.IsIphone4())
            {
                return;
            }
            _Instance?.HideBase();
        }

        public static void Load()
        {
            if (ScreenUtility.IsIphone4())
            {
                return;
            }
            _Instance?.LoadBase();
        }

        protected override void CreateTexture()
        {
            CreateTexture(300, 250, h =>
            {
                var margin = 0;
                if (ScreenUtility.IsVerticallyLong())
                {
                    margin = (int)ScreenUtility.SafeAreaMarginFooter;
                }
                // Example: a 1334-high screen that is not vertically long gives y = 1334 - 250 - 0
                // = 1084.
                return Screen.height - h - margin;
            });
        }
    }
}
