/*
 * Spins a wheel that carries footholds and drops them when cut. SetParam scales the sprite and
 * places _Count footholds evenly on a circle of radius _Scale × 1.45, starting from _StartAngle;
 * extra targets are hidden. Every frame the angular velocity is set to _RotationSpeed.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using UniRx.Triggers;
using System.Collections.Generic;
using UnityGame.Core;

namespace UnityGame.App.Game {
	/// <summary>
	/// 車輪。
	/// </summary>
	public class Pulley : MonoBehaviour {
		[SerializeField]
		private float _RotationSpeed = 1;   //回転速度
		[SerializeField]
		private float _Scale = 1;           //スケール
		[SerializeField, Range(1, 3)]
		private int _Count = 3;             //足場の数
		[SerializeField]
		private float _StartAngle;          //足場の配置開始角度[時計回り]
		[SerializeField, HideInInspector]
		private Transform _Sprite;			//SpriteRendererが付いたゲームオブジェクト
		[SerializeField, HideInInspector]
		private List<GameObject> _Points;   //描画する足場
		[SerializeField, HideInInspector]
		private List<GameObject> _Targets;  //足場（非表示）

		private const float _DefaultScale = 1;	//デフォルトのスケール
		private const float _DefaultRadius = 1.45f; //回転用の足場の距離

		void Start() {
			//回転させる
			var rigid = GetComponentInChildren<Rigidbody2D>();
			this.UpdateAsObservable()
				.Subscribe(_ => {
					// Setting this every frame means later changes to _RotationSpeed, including
					// the zero below, take effect.
					rigid.angularVelocity = _RotationSpeed;
				});

			//子供が切られたと通知されたら落下させ、全て切られたら回転を止める
			var cutList = GetComponentsInChildren<ICut>().ToList();
			int cntObj = cutList.Count;
			cutList.ForEach(x => {
				x.OnCutObservable()
					.Take(1)
					.Subscribe(g => {
						// Each cut child's parent rigidbody becomes dynamic so it falls; Take(1)
						// counts each child once.
						g.GetComponentInParent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
						// After every ICut child has been cut the wheel stops; with no children it
						// keeps turning.
						if (--cntObj <= 0) {
							_RotationSpeed = 0;
						}
					});
			});

			SetParam();
		}

		//パラメータ更新
		private void SetParam() {
			_Sprite.localScale = Vector3.one * _Scale * _DefaultScale;
			var radius = _Scale * _DefaultRadius;
			Enumerable.Range(0, _Targets.Count)
				.ToList()
				.ForEach(i => {
				_Targets[i].SetActive(i < _Count);
                if (i + 1 > _Count) {
                    return;
                }
                // With _Count 3 and _StartAngle 0, the up vector is rotated by 0°, 120° and 240°;
                // _Points needs at least _Count entries.
                var pos = this.transform.position + Quaternion.Euler(0, 0, _StartAngle + (i * (360f / _Count))) * Vector2.up * radius;
                    _Points[i].transform.position = pos;
                    _Targets[i].transform.position = pos;
                });
		}
	}
}
