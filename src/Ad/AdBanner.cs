/*
 * Banner-size ad type on AdBase's shared slot. Static Show, Hide and Load forward to the instance
 * that SetInstance registered during Start, and do nothing before one exists. Its placeholder
 * texture is 320 by 50 pixels, centred across and placed at the bottom of the screen.
 */
using UnityEngine;
using UnityGame.Ad;
using UnityGame.Utility;
namespace UnityGame.Ad
{
    public abstract class AdBanner : AdBase
    {
        private static AdBase _Instance;
        protected override void SetInstance(AdBase instance)
        {
            _Instance = instance;
        }

        public static void Show()
        {
            _Instance?.ShowBase();
        }

        public static void Hide()
        {
            _Instance?.HideBase();
        }

        public static void Load()
        {
            _Instance?.LoadBase();
        }

        protected override void CreateTexture()
        {
            CreateTexture(320, 50, h =>
            {
                var margin = 0;
                if (ScreenUtility.IsVerticallyLong())
                {
                    margin = (int)ScreenUtility.SafeAreaMarginFooter;
                }
                // Example: a 1920-high screen that is not vertically long gives y = 1920 - 50 - 0
                // = 1870, so the strip touches the bottom edge; a vertically long screen also
                // subtracts the footer margin.
                return Screen.height - h - margin;
            });
        }
    }
}
