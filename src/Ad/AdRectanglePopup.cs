/*
 * Second rectangle ad type with the same iPhone 4 guard as AdRectangle. Its 300 by 250 placeholder
 * sits higher than AdRectangle's, lifted by Offset design units that ScreenUtility scales to the
 * screen.
 */
using UnityEngine;
using UnityGame.Ad;
using UnityGame.Utility;
namespace UnityGame.Ad
{
    public abstract class AdRectanglePopup : AdBase
    {
        protected const int Offset = 450;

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
                    // On vertically long screens the offset is scaled by width and the footer
                    // margin is added on top of it; on other screens the offset is scaled by
                    // height.
                    margin = ScreenUtility.ScalingWidth(Offset) + (int)ScreenUtility.SafeAreaMarginFooter;
                }
                else
                {
                    margin = ScreenUtility.ScalingHeight(Offset);
                }
                // Example: if ScalingHeight(450) returned 450 on a 1334-high screen, y = 1334 -
                // 250 - 450 = 634.
                return Screen.height - h - margin;
            });
        }
    }
}
