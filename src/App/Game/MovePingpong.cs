/*
 * Moves a rigidbody back and forth along a line at _Angle, relative to the object's rotation,
 * covering _Speed × _MoveSec per leg. A timer drives Mathf.PingPong, which maps time into 0→1→0
 * along the line.
 */
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using UniRx.Triggers;
using System;

namespace UnityGame.App.Game {
	/// <summary>
	/// 移動：往復移動。Speed[単位：秒あたりの移動量]、MoveSec[片道にかかる秒数]を使って移動させる。
	/// 移動距離は MoveSec * Speed。
	/// </summary>
	public class MovePingpong : MonoBehaviour {
		[SerializeField]
		private float _Speed = 0.5f;    //１秒あたりの移動量
		[SerializeField]
		private float _MoveSec = 2;		//片道の移動にかかる秒数
		[SerializeField]
		private float _StartPos;        //0~1[スタート位置]
		[SerializeField]
		private float _Angle;			//移動する角度
		[SerializeField]
		private int _LoopCount;         //往復する回数[0以下で無限ループ]

		void Start() {
			float rad = _Angle * Mathf.Deg2Rad;
			Vector3 dir = transform.rotation * new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
			float timer = _StartPos * _MoveSec;
			// The base point is set back so the object starts where it was placed: with Speed 0.5,
			// MoveSec 2 and StartPos 0.5, the base is 0.5 units back, timer 1 gives t 0.5, and the
			// object is unmoved.
			Vector3 basePos = transform.position - dir * _Speed * _MoveSec * _StartPos;
			var rigid = GetComponent<Rigidbody2D>();
			IDisposable disposable = null;
			disposable = this.UpdateAsObservable()
				.Where(_ => rigid.bodyType != RigidbodyType2D.Static) //固定されたときはこっちの処理を切っておく
				.Subscribe(_ => {
					timer += Time.deltaTime;
					// With LoopCount 2 and MoveSec 2, motion stops at timer 8; t = 4 ping-pongs to
					// 0, which leaves the object at the base point.
					if (_LoopCount > 0 && timer >= _LoopCount * _MoveSec * 2) {
						timer = _LoopCount * _MoveSec * 2;
						disposable.Dispose();
					}
					// The floor of 0.01 prevents division by zero when _MoveSec is 0.
					float t = timer / Mathf.Max(_MoveSec, 0.01f);
					t = Mathf.PingPong(t, 1);
					rigid.MovePosition(basePos + dir * _Speed * _MoveSec * t);
				});
		}
	}
}
