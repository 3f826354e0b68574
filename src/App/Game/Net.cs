/*
 * Holds inspector settings for a net's initial angle and size; Start does nothing with them.
 */
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using UniRx.Triggers;

namespace UnityGame.App.Game {
	/// <summary>
	/// ネットオブジェクト。
	/// </summary>
	public class Net : MonoBehaviour {
		[SerializeField]
		private float _Angle;							//初期角度
		[SerializeField]
		private Vector2 _Size = new Vector2(3, 0.76f);	//サイズ

		void Start() {

		}
	}
}
