/*
 * In Start, replaces the font of this object's Text with TextData.Font. It leaves the font
 * unchanged when either is missing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGame.Core;

namespace UnityGame.Utility
{
	/// <summary>
	/// フォントを設定する
	/// アセットバンドルからロードしたフォントをシーンごとに設定する
	/// プレファブとして配置して使用する
	/// </summary>
	public class FontSetter : MonoBehaviour
	{
		private void Start()
		{
			var text = gameObject.GetText();
			if (text == null) { return; }

			var font = TextData.Font;
			if (font == null) { return; }

			text.font = font;
		}
	}
}
