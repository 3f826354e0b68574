/*
 * Holds the reference screen size of 640 by 1136. In Awake it records the actual screen size,
 * forces full screen, turns vsync off and sets the target frame rate to 60.
 */
using UnityEngine;
using UnityGame.Core;

namespace UnityGame.Utility
{
	/// <summary>
	/// 解像度
	/// 各プラットフォームの設定もここでやる
	/// </summary>
	public class Resolution : MonoBehaviour
	{
		/// <summary>
		/// フレームレート
		/// </summary>
		private const int FrameRate = 60;
		/// <summary>
		/// 画面の基準となる横サイズ
		/// </summary>
		public const float ScreenW = 640;
		/// <summary>
		/// 画面の基準となる縦サイズ
		/// </summary>
		public const float ScreenH = 1136;

		/// <summary>
		/// Read from Screen when the class is first used, then overwritten in Awake with the size
		/// at that moment.
		/// </summary>
		public static int DefaultWidth { get; set; } = Screen.width;
		public static int DefaultHeight { get; set; } = Screen.height;

		private void Awake()
		{
			DefaultWidth = Screen.width;
			DefaultHeight = Screen.height;

			Screen.fullScreen = true;
			QualitySettings.vSyncCount = 0;
			Application.targetFrameRate = FrameRate;
		}
	}
}
