/*
 * Sample of the sharing features of ShareBase, wired to a Button on the same object and to public
 * methods for UI events. A click posts the text stored under the Share id via Twitter. The other
 * methods share fixed text alone, with a sprite image or with a screenshot. They can also save a
 * picture or use the native share plugin.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using UniRx;
using UniRx.Triggers;
using UnityGame.Core;

namespace UnityGame.Utility
{
	/// <summary>
	/// シェア機能を使うサンプルスクリプト
	/// </summary>
	public class Share : ShareBase
	{
		[SerializeField]
		private Sprite _SpriteShare;

		[SerializeField]
		private Image _ImageSS;

		private const string TextCommon = " #シェアダミー\n【DL】http://～";
		private const string Text1 = "テキストのみ #シェアダミー\n【DL】http://～";
		private const string Text2 = "画像 #シェアダミー\n【DL】http://～";
		private const string Text3 = "SS #シェアダミー\n【DL】http://～";
		private const string TextId = "Share";

		protected override void Start()
		{
			// Lets ShareBase set itself up before the button is hooked.
			base.Start();

			var btn = GetComponent<Button>();
			// Without a Button here, only the public methods remain usable.
			if (btn == null) { return; }

			// ThrottleFirst drops further clicks for 0.1 seconds after one is handled, so a double
			// tap posts once.
			btn.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.1f))
				.Subscribe(_ =>
				{
					var text = TextData.Get(TextId);

					Twitter(text, false,
						() =>
						{
						});
				});
		}

		/// <summary>
		/// テキストのみでのシェアをサンプル
		/// Twitterのツイート文言の最後に合成機能がない為、末尾に入れられる様にしておくことをおすすめします。
		/// </summary>
		public void OnTwitterTextOnly()
		{
			Twitter(Text1, false, () =>
			{
				Debug.Log("Completed OnTextOnly");
			});
		}

		/// <summary>
		/// テキストと画像でのシェアをサンプル
		/// Twitterのツイート文言の最後に合成機能がない為、末尾に入れられる様にしておくことをおすすめします。
		/// </summary>
		public void OnTwitterTextAndImage()
		{
			// Twitter is called only inside the callback, after CreateShareImage has finished with
			// _SpriteShare.
			CreateShareImage(_SpriteShare, () =>
			{
				Twitter(Text2, true, () =>
				{
					Debug.Log("Completed OnTextAndImage");
				});
			});
		}

		/// <summary>
		/// テキストとスクリーンショットでのシェアをサンプル。テキストはツイート画面で編集可能。
		/// スクリーンショットはUIが表示されている全画面のショット
		/// Twitterのツイート文言の最後に合成機能がない為、末尾に入れられる様にしておくことをおすすめします。
		/// </summary>
		public void OnTwitterTextAndSS()
		{
			CreateScreenShot((ss) =>
			{
				Twitter(Text3, true, () =>
				{
					Debug.Log("Completed OnTextAndSS");
				});
				// The screenshot sprite is also shown in _ImageSS just after the post is started.
				_ImageSS.sprite = ss;
			});
		}
		/// <summary>
		/// 画像の保存を確認するサンプル。端末のギャラリーに保存される
		/// 初回でギャラリーに保存するとき許可ダイアログが表示され、端末の設定よりNGにされてしまうとあとから許可を変更しないとデータが保存できず、
		/// 赤字のエラーログが出る
		/// </summary>
		public void OnSavePicture()
		{
			SavePicture(() =>
			{
				Debug.Log("Completed OnSavePicture");
			});
		}

		public void OnShareText()
		{
			Plugins.ShareText(Text1);
		}

		public void OnShareTextAndImage()
		{
			// _SharePath is a ShareBase field, passed with whatever path it holds at call time.
			Plugins.ShareTextAndImage(Text3, _SharePath);
		}
	}
}
