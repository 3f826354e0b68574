/*
 * Guides the player through a review prompt. One frame after Start it opens a two-button popup,
 * hides the rectangle ad while the prompt is up, and chains the follow-up popups through the
 * button callbacks.
 */
using UnityEngine;
using UniRx;
using UnityGame.Core;
using UnityGame.Core.UI;
using UnityGame.App.Manager;
using UnityGame.Utility;

namespace UnityGame.App.Presenter
{
	/// <summary>
	/// レビュー誘導.
	/// </summary>
	public class Review : ActionBase
	{
		#region MonoBehaviour

		void Start()
		{
			//画面が開いたタイミングからレビューを開く
			Observable.Return(Unit.Default)
				.DelayFrame(1)
				.Subscribe(_ =>
				{
					ShowReview();
				});
		}

		#endregion

		#region Private

		/// <summary>
		/// レビュー誘導を行う
		/// </summary>
		void ShowReview()
		{
			//広告を表示する/しないを行う関数
			UnityEngine.Events.UnityAction<bool> showAd = (isShow) =>
			{
				if (isShow)
				{
					Ad.AdRectangle.Show();
				}
				else
				{
					Ad.AdRectangle.Hide();
				}
			};

			MessagePopup.PopupParam param = MessagePopup.GetParamTwo(TextData.Get("Review1"),"Common_No","Common_Yes");
			// On No, the next frame shows the one-button Review3 popup, and its OK shows the ad
			// again.
			param.Callback0 = () =>
			{
				// IsContinue is set on the object the open popup already holds, so it stays open.
				// param is reassigned only later, inside the deferred action.
				param.IsContinue = true;
				NextFrameAction(() =>
				{
					param = MessagePopup.GetParamOne(TextData.Get("Review3"));
					param.Callback0 = () =>
					{
						showAd(true);
					};
					UIManager.Instance.Show(nameof(MessagePopup), new PopupParam().SetParam(param));
				});
			};

			// On Yes, the next frame shows Review2 with its own No and Yes. Either answer shows
			// the ad again, and Yes first opens the review page.
			param.Callback1 = () =>
			{
				param.IsContinue = true;
				NextFrameAction(() =>
				{
					param = MessagePopup.GetParamTwo(TextData.Get("Review2"),"Review2_No","Review2_Yes");
					param.Callback0 = () =>
					{
						showAd(true);
					};
					param.Callback1 = () =>
					{
						Plugins.ShowReviewPage("YOUR_APP_STORE_ID");

						showAd(true);
					};
					UIManager.Instance.Show(nameof(MessagePopup), new PopupParam().SetParam(param));
				});
			};

			UIManager.Instance.Show(nameof(MessagePopup), new PopupParam().SetParam(param));

			//レビュー表示中は広告を隠す.
			showAd?.Invoke(false);
		}
		#endregion
	}
}
