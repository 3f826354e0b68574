/*
 * Keeps a Text's RectTransform sized to the text's preferred width and height. When width limiting
 * is on, it shrinks the font until the text is narrower than _LimitWidth. The Update pass runs
 * before LateUpdate each frame and sets isUpdate after changing the font, so the rect is resized
 * in that same frame. The LateUpdate pass also runs by itself whenever the text changes.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityGame.Core;

namespace UnityGame.Utility
{
	/// <summary>
	/// テキスト調整
	/// 文字サイズをシゴトによって調整するときに使う
	/// </summary>
	public class TextAdjuster : MonoBehaviour
	{
		/// <summary>
		/// 横幅制限を使用する
		/// </summary>
		[SerializeField]
		private bool _IsLimitWidth;

		/// <summary>
		/// 横幅制限値
		/// </summary>
		[SerializeField]
		private float _LimitWidth;

		private void Start()
		{
			var rect = gameObject.GetRectTransform();
			var text = gameObject.GetText();
			var fontSize = text.fontSize;

			// Starts empty so that the text already set is fitted on the first Update.
			var tmpText = "";
			var tmpText1 = "";

			// Forces one resize even when the text is empty and so already equals tmpText1.
			var isUpdate = true;

			// 表示文字幅がTextの大きさ以上になった場合に
			// Textの幅をリサイズする
			this.LateUpdateAsObservable()
				.Where(_ => isUpdate || tmpText1.Equals(text.text) == false)
				.Subscribe(_ =>
				{
					isUpdate = false;
					tmpText1 = text.text;

					var sizeDelta = rect.sizeDelta;
					sizeDelta.x = text.preferredWidth;
					sizeDelta.y = text.preferredHeight;
					rect.sizeDelta = sizeDelta;
				});

			// 横幅制限するとき文字サイズを調整する
			this.UpdateAsObservable()
				.Where(_ => _IsLimitWidth)
				.Where(x => tmpText.Equals(text.text) == false)
				.Subscribe(_ =>
				{
					isUpdate = true;
					tmpText = text.text;
					// Resetting to the inspector size lets shorter text grow back instead of
					// keeping the last reduced size.
					text.fontSize = fontSize;

					// Example: size 30 with widths 260 at 30, 245 at 29 and 235 at 28, and a limit
					// of 240, stops at 28; if nothing fits it ends at 0.
					for (int i = text.fontSize - 1; i >= 0 && text.preferredWidth >= _LimitWidth; i--)
					{
						text.fontSize = i;
					}
				});
		}
	}
}
