using UnityEngine;

namespace UnityGame.Utility
{
	/// <summary>
	/// 画面関係の便利ツール
	/// </summary>
	public static class ScreenUtility
	{
		private static float? _Density = null;
		private static float? _ScreenScale = null;

		/// <summary>
		/// Unity値で横幅計算
		/// </summary>
		public static int ScalingWidth(int w)
		{
			// Converts units on the 640-wide base to screen pixels. On a 1080-wide screen, 100
			// gives 168.
			return (int)(Screen.width / Resolution.ScreenW * w);
		}

		/// <summary>
		/// Unity値で横幅計算
		/// </summary>
		public static int ScalingWidth2(int w)
		{
			// This is the inverse, from pixels to base units. On a 1080-wide screen, 100 gives 59.
			return (int)(Resolution.ScreenW / Screen.width * w);
		}

		/// <summary>
		/// Unity値で縦幅計算
		/// </summary>
		public static int ScalingHeight(int h)
		{
			return (int)(Screen.height / Resolution.ScreenH * h);
		}

		/// <summary>
		/// ネイティブ計算のよこはば
		/// </summary>
		public static int GetNativeWidth()
		{
			return (int)(Screen.width / GetDensity());
		}

		/// <summary>
		/// ネイティブ計算の高さ
		/// </summary>
		public static int GetNativeHeight()
		{
			return (int)(Screen.height / GetDensity());
		}

		/// <summary>
		/// アスペクト比計算
		/// </summary>
		public static float ScalingAspect()
		{
			// 320/568 is the base aspect, the same as 640/1136. A 1080x1920 screen gives about
			// 0.998.
			var b = 320f / 568f;
			var a = (float)Screen.width / Screen.height;
			return a / b;
		}

		/// <summary>
		/// アスペクト比計算
		/// </summary>
		public static float ScalingAspect2()
		{
			// The reciprocal of ScalingAspect, so 1080x1920 gives about 1.002.
			var b = 320f / 568f;
			var a = (float)Screen.width / Screen.height;
			return b / a;
		}

		/// <summary>
		/// Density取得
		/// </summary>
		public static float GetDensity()
		{
			// Queried from native code once and cached for the rest of the session.
			if (_Density == null)
			{
				_Density = Plugins.GetDensity();
			}
			return _Density.Value;
		}

		/// <summary>
		/// スクリーンスケール取得
		/// </summary>
		public static float GetScreenScale()
		{
			// Cached after the first native query, like the density.
			if (_ScreenScale == null)
			{
				_ScreenScale = Plugins.GetScreenScale();
			}
			return _ScreenScale.Value;
		}

		/// <summary>
		/// セーフエリアのヘッダー余白
		/// </summary>
		public static float SafeAreaMarginHeader = 44f * GetDensity();

		/// <summary>
		/// セーフエリアのフッター余白
		/// </summary>
		public static float SafeAreaMarginFooter = 34f * GetDensity();

		/// <summary>
		/// 画面比 iPhone5なら 9:16
		/// </summary>
		public static bool IsIphone5()
		{
			return Screen.width == 640 && Screen.height == 1136;
		}

		/// <summary>
		/// 画面比 iPhone4 なら 2:3
		/// </summary>
		public static bool IsIphone4()
		{
			return Screen.width == 640 && Screen.height == 960;
		}

		/// <summary>
		/// 縦長かどうか
		/// </summary>
		public static bool IsVerticallyLong()
		{
			// True at 1:2 or narrower. For example, 1125x2436 gives about 0.46.
			return (float)Screen.width / Screen.height <= 0.5f;
		}
	}
}
