/*
 * Holds a ring of knives that fire outward when hit. Start spawns one knife per Param, sets its
 * angle and scale, and spins each at its Speed in degrees per second while the collider is
 * enabled. OnHit sets the hitter to zero Vitality with status Dissapear and fires the shot stream
 * once. That disables the collider, shoots each knife with its Power, and grows and fades the
 * sprite. With a MovePingpong, the knives start kinematic and the body turns Static on firing,
 * which halts MovePingpong's updates.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System.Linq;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityGame.Core;

namespace UnityGame.App.Game {
	/// <summary>
	/// ナイフをオブジェクトに設置したバージョン
	/// </summary>
	public class KnifeBubble : MonoBehaviour, IHit {
		[System.Serializable]
		class Param {
			public float KnifeAngle;
			public float Speed;
			/// <summary>
			/// Impulse passed to Knife.Shot for this knife.
			/// </summary>
			public float Power = 10;
		}

		[SerializeField]
		private GameObject _PrefabKnife;
		[SerializeField]
		private List<Param> _Params;
		[SerializeField]
		private float _Scale = 0.6f;

		Subject<Unit> _ShotStream = new Subject<Unit>();
		List<GameObject> _Knives = new List<GameObject>();

		void Start() {
			var collider = GetComponentInChildren<Collider2D>();
			var isMove = GetComponent<MovePingpong>() != null;

			_Params.ForEach(x => {
				var knife = Instantiate(_PrefabKnife, transform);
				knife.transform.rotation = Quaternion.Euler(0, 0, x.KnifeAngle);
				knife.transform.localScale = Vector3.one * _Scale;
				if (isMove)
				{
					// Knife.Shot sets the body back to Dynamic when the knife is fired.
					knife.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
				}
				_Knives.Add(knife);
			});

			this.UpdateAsObservable()
				.Where(_ => collider.enabled)
				.Subscribe(_ => {
					_Knives.ForEach(knife => {
						// A knife's index in _Knives matches its Param, because both lists are
						// filled in the same order.
						var index = _Knives.IndexOf(knife);
						var speed = _Params[index].Speed;
						// Knives with zero speed are not rotated.
						if (Mathf.Abs(speed) > Mathf.Epsilon) {
							knife.transform.Rotate(0, 0, speed * Time.deltaTime);
						}
					});
				});

			// 演出系
			var sr = GetComponentInChildren<SpriteRenderer>();
			_ShotStream
				.Take(1)
				.Subscribe(_ => {
					// Disabling the collider also stops the spin subscription above.
					collider.enabled = false;
					_Knives.ForEach(knife => {
						var index = _Knives.IndexOf(knife);
						knife.GetComponent<Knife>().Shot(_Params[index].Power);
					});
					LeanTween.scale(sr.gameObject, Vector2.one * 1.2f, 0.5f);
					LeanTween.value(sr.gameObject, 1, 0, 0.5f)
						.setOnUpdate(x => sr.SetColorA(x));
					if (isMove)
					{
						// A Static body fails MovePingpong's update filter, so the back-and-forth
						// motion stops here.
						GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
					}
				});
		}

		void IHit.OnHit(HitParam param) {
			// Zero Vitality with status Dissapear makes the hitting knife fade and vanish.
			param.Vitality = 0;
			param.Status = HitStatus.Dissapear;

			// 演出系
			_ShotStream?.OnNext(Unit.Default);
		}

		int IHit.GetPriority() {
			return 0;
		}
	}
}
