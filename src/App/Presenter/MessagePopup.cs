/*
 * A message dialog with one or two buttons. Each time it opens, the OnOpen handler in Start reads
 * a PopupParam from the base class, fills in the text and button labels, and stores the parameter
 * in a local that both click handlers share. The left and center buttons run Callback0 and the
 * right button runs Callback1. After the callback the popup closes unless IsContinue is set.
 * Callers build the parameter with GetParamOne or GetParamTwo and may then attach callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityGame.Core;
using UnityGame.Core.UI;
using UnityGame.App.Manager;
using UnityGame.Utility;

namespace UnityGame.App.Presenter
{
    /// <summary>
    /// Hpのメッセージ画面
    /// </summary>
    public class MessagePopup : UIBase
    {
        #region Public

        /// <summary>
        /// Sets how many buttons are shown. One uses the center button, and Two uses the left and
        /// right buttons.
        /// </summary>
        public enum ShowType
        {
            One,    //ボタン１つ
            Two,    //ボタン２つ
        }

        public class PopupParam
        {
            /// <summary>
            /// 表示タイプ
            /// </summary>
            public ShowType ShowType { get; set; }

            /// <summary>
            /// メッセージ
            /// </summary>
            public string Message { get; set; }

            /// <summary>
            /// ボタンのテキスト
            /// </summary>
            public string BtnTextId0 { get; set; }

            /// <summary>
            /// コールバック
            /// </summary>
            public UnityEngine.Events.UnityAction Callback0 { get; set; }

            /// <summary>
            /// ボタンのテキスト
            /// </summary>
            public string BtnTextId1 { get; set; }

            /// <summary>
            /// コールバック
            /// </summary>
            public UnityEngine.Events.UnityAction Callback1 { get; set; }

			/// <summary>
			/// 続けてメッセージを見るかどうか
			/// </summary>
			public bool IsContinue { get; set; }
	    }

		#endregion

        #region SerialzieField
        [SerializeField]
		Text _Text = null;

		[SerializeField]
		Button _BtnLeft = null;

		[SerializeField]
		Button _BtnRight = null;

		[SerializeField]
		Button _BtnCenter = null;
		#endregion

		#region MonoBehaviour
		void Start()
        {
            // Shared by the open handler and both click handlers. Null means nothing is open, so
            // clicks are filtered out until OnOpen fills it and again after Close clears it.
            PopupParam param = null;

            OnOpen().Subscribe(_ =>
            {
                param = _PopupParam.GetParam<PopupParam>();
                // All three buttons are hidden first, so a popup reopened with a different
                // ShowType does not keep buttons from the previous content.
                _BtnLeft.gameObject.SetActive(false);
                _BtnRight.gameObject.SetActive(false);
                _BtnCenter.gameObject.SetActive(false);

                _Text.text = param.Message;
                switch(param.ShowType)
                {
                    case ShowType.One:
                        _BtnCenter.gameObject.SetActive(true);
                        // The button fields hold text ids, which are turned into display text
                        // through Get() each time the popup opens.
                        _BtnCenter.gameObject.GetChildText().text = param.BtnTextId0.Get();
                        break;

                    case ShowType.Two:
                        _BtnLeft.gameObject.SetActive(true);
                        _BtnLeft.gameObject.GetChildText().text = param.BtnTextId0.Get();
                        _BtnRight.gameObject.SetActive(true);
                        _BtnRight.gameObject.GetChildText().text = param.BtnTextId1.Get();
                        break;
                }
            });

			//確定ボタン
			_BtnLeft.OnClickAsObservable().Merge(_BtnCenter.OnClickAsObservable())
				.ThrottleFirst(System.TimeSpan.FromSeconds(0.1f))
				.Where(_ => param != null)
				.Subscribe(_ =>
                {
                    //コールバック
                    param.Callback0?.Invoke();

                    //コールバック登録してない、もしくは閉じることが確定したら消す
                    if(!param.IsContinue)
                    {
                        // IsContinue is read after the callback has run, so the callback itself
                        // can set it to keep the popup open and param alive. Otherwise param is
                        // cleared before Close, so any later click is dropped by the null filter.
                        param = null;
                        Close();
                    }

                    // The decide sound plays whether or not the popup closed.
                    PlaySeDecide();
                });

			//確定ボタン
			_BtnRight.OnClickAsObservable()
				.ThrottleFirst(System.TimeSpan.FromSeconds(0.1f))
				.Where(_ => param != null)
				.Subscribe(_ =>
				{
					//コールバック
					param.Callback1?.Invoke();

					//コールバック登録してない、もしくは閉じることが確定したら消す
					if (!param.IsContinue)
					{
						// The right button follows the same rule with Callback1. In One mode the
						// right button is hidden, so only Callback0 can fire.
						param = null;
						Close();
					}

					PlaySeDecide();
				});
		}
        #endregion

        #region Public

		/// <summary>
		/// メッセージ取得.
		/// </summary>
        public static PopupParam GetParamOne(string msg)
        {
            // Builds a single-button popup labelled with the Common_Ok text id. Both callbacks
            // start null and IsContinue starts false, so the button only closes the popup unless a
            // caller assigns Callback0.
            return new PopupParam
            {
                ShowType = ShowType.One,
                Message = msg,
                BtnTextId0 = "Common_Ok",
            };
        }

        /// <summary>
        /// btnid0 labels the left button, which runs Callback0, and btnid1 labels the right button,
        /// which runs Callback1.
        /// </summary>
        public static PopupParam GetParamTwo(string msg, string btnid0, string btnid1)
        {
            return new PopupParam
            {
                ShowType = ShowType.Two,
                Message = msg,
                BtnTextId0 = btnid0,
                BtnTextId1 = btnid1,
            };
        }

        #endregion
    }
}
