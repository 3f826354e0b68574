/*
 * A thrown knife that stays inert until Shot is called, then flies from an impulse along its local
 * up and turns to face its velocity. Trigger contacts are gathered while its HitParam status is
 * Fine. On the next Update they are sorted by target priority and passed to each target's OnHit
 * until a target changes the status. Once Vitality drops to zero or below, the status the target
 * set picks the ending: fade out, stick into the target, bounce down and fade, or stick and fade.
 */
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using UniRx.Triggers;
using UnityGame.Core;
using System.Linq;
using System.Collections.Generic;

namespace UnityGame.App.Game {
	/// <summary>
	/// ナイフそのもの
	/// </summary>
	public class Knife : MonoBehaviour {
		/// <summary>
		/// Only the first value is used (Take(1) below), and a plain Subject does not replay, so
		/// Shot must come after Start has subscribed.
		/// </summary>
		Subject<float> _ShotStream = new Subject<float>();

		private const float CollOffsetRight = 0.2f;    //右にオフセットした位置のチェック用
		private const float CollOffsetLeft = -0.12f;   //左にオフセットした位置のチェック用
		private const float CollBackOffset = 0.5f;     //問題ない位置になるまでの後退量(1マス分)
		private const float TileCutSize = -0.5f;       //刺さったところの長さを伸ばす
		private const float NoCollOffset = 0.5f;       //刺さらないときの突き刺しバック量


		/// <summary>
		/// 初期化
		/// </summary>
		void Start() {
			// One HitParam is shared by every subscription here; only targets' OnHit calls change
			// its Vitality and Status.
			HitParam hitParam = new HitParam() {
				Vitality = 100
			};
			var collider = GetComponentInChildren<Collider2D>();
			var rigid = GetComponent<Rigidbody2D>();
			Collider2D otherCollider = null;
			var hitCollider = new List<Collider2D>();
			// Contacts are only queued here and handled in Update, so every contact from one
			// physics step can be ordered by priority first.
			this.OnTriggerEnter2DAsObservable()
				.Where(_ => hitParam.Status == HitStatus.Fine)
				.Subscribe(x => {
					hitCollider.Add(x);
				});
			this.UpdateAsObservable()
				.Where(_ => hitCollider.Count > 0)
				.Subscribe(_ => {
					// Colliders without an IHit parent go last, and the rest sort by descending
					// priority: with priorities 0 and 5, the 5 target is hit first.
					hitCollider.Sort((c, b) => {
						var cHit = c.GetComponentInParent<IHit>();
						var bHit = b.GetComponentInParent<IHit>();
						if (cHit == null) {
							return 1;
						}
						if (bHit == null) {
							return -1;
						}
						return bHit.GetPriority() - cHit.GetPriority();
					});
					hitCollider.ForEach(x => {
						// Once a target has changed the status, the remaining contacts are
						// skipped.
						if (hitParam.Status != HitStatus.Fine) {
							return;
						}
						hitParam.Dir = transform.rotation * Vector2.up;
						hitParam.Velocity = rigid.velocity;
						hitParam.Pos = transform.position;
						x.gameObject.GetComponentInParent<IHit>()?.OnHit(hitParam);

						// Because later contacts return early, this ends as the collider whose hit
						// changed the status, which hitStick uses as its target.
						otherCollider = x;
					});
					hitCollider.Clear();
				});

			// 演出系
			var sr = GetComponentInChildren<SpriteRenderer>();
			// Fades alpha from 1 to 0 over 0.5 s, then destroys the knife; freezing the body and
			// disabling the collider stops further hits meanwhile.
			UnityAction hitDissapear = () => {
				LeanTween.value(gameObject, 1, 0, 0.5f)
					.setOnUpdate(x => sr.SetColorA(x))
					.setOnComplete(() => {
						Destroy(gameObject);
					});
				rigid.bodyType = RigidbodyType2D.Kinematic;
				rigid.velocity = Vector2.zero;
				collider.enabled = false;
			};
			UnityAction hitStick = () => {
				// The knife is parented to the target's rigidbody so it moves with it; it is
				// unparented if there is none.
				transform.parent = otherCollider?.GetComponentInParent<Rigidbody2D>()?.transform;
				rigid.bodyType = RigidbodyType2D.Kinematic;
				rigid.velocity = Vector2.zero;
				collider.enabled = false;

				// 余計に突き抜けないようにタイルをなめるチェック
				float backOffset = 0;
				Vector2 dir = transform.rotation * Vector2.up;
				// The target must have a SpriteRenderer on the same object; its shorter side minus
				// 0.1 sets how deep past the surface the check starts.
				Vector2 spriteSize = otherCollider.GetComponent<SpriteRenderer>().size;
				float totalSize = Mathf.Min(spriteSize.x, spriteSize.y) - 0.1f;
				// If no ray along the knife reaches the target, the default hit has a null
				// collider and the else branch runs.
				RaycastHit2D hit = Physics2D.RaycastAll(transform.position, dir).FirstOrDefault(x => x.collider == otherCollider);
				float scale = transform.localScale.x;

				if (hit.collider != null) {
					// The check steps outward by 0.1 until it reaches CollBackOffset. If the
					// centre, right and left points are all inside the target, the sprite is tiled
					// and resized, and the knife is pulled back.
					for (float i = 0; i < CollBackOffset; i += 0.1f) {
						float offset = totalSize + i;
						Vector2[] checkPos = new Vector2[] {
							transform.rotation * new Vector2(0, offset),
							transform.rotation * new Vector2(CollOffsetRight, offset),
							transform.rotation * new Vector2(CollOffsetLeft, offset),
						};
						if (checkPos.Count(x => Physics2D.OverlapPoint(hit.point + x) == otherCollider) == checkPos.Length) {
							// 残りそうだったら空白スペースを叩いてる感じの見た目に
							sr.drawMode = SpriteDrawMode.Tiled;
							sr.SetSizeY(sr.size.y + TileCutSize + i);
							backOffset = CollBackOffset;
							break;
						}
					}
					// With scale 0.6 and a match, the knife sits 0.3 units back from the hit
					// point; without a match, it sits at the hit point.
					transform.position = hit.point + (dir * -backOffset * scale);
				}
				else {
					// With no surface hit found, the knife is pushed forward by half a unit times
					// its scale.
					transform.position += (Vector3)dir * NoCollOffset * scale;
				}
			};
			this.UpdateAsObservable()
				.Where(_ => hitParam.Vitality <= 0)
				.Take(1)
				.Subscribe(_ => {
					// Runs once; a status not handled here leaves the knife as it is, with no
					// retry.
					switch (hitParam.Status) {
						case HitStatus.Dissapear:
							hitDissapear();
							break;
						case HitStatus.Stick:
							hitStick();
							break;
						case HitStatus.Rebound: {
							// Keeps horizontal speed, forces a downward speed of 1, and spins
							// against the travel direction: x ≥ 0 gives a −20 impulse torque.
							rigid.velocity = new Vector2(rigid.velocity.x, -1);
							rigid.AddTorque(20 * (rigid.velocity.x >= 0 ? -1 : 1), ForceMode2D.Impulse);
							LeanTween.value(gameObject, 1, 0, 0.5f)
								.setOnUpdate(x => sr.SetColorA(x))
								.setOnComplete(() => {
									Destroy(gameObject);
								});
						}
						break;
						case HitStatus.StickDissapear:
							hitStick();
							hitDissapear();
							break;
						default:
							break;
					}
				});

			this.UpdateAsObservable()
				.Where(_ => hitParam.Status == HitStatus.Fine)
				.Where(_ => rigid.bodyType == RigidbodyType2D.Dynamic)
				.Subscribe(_ => {
					// 進行方向に合わせて向きを変える
					var angle = Mathf.Atan2(rigid.velocity.y, rigid.velocity.x) * Mathf.Rad2Deg - 90;
					transform.rotation = Quaternion.Euler(0, 0, angle);
				});

			// The collider stays off until the knife is shot, so a resting knife registers no
			// hits.
			collider.enabled = false;
			_ShotStream.Take(1).Subscribe(power => {
				rigid.bodyType = RigidbodyType2D.Dynamic;
				rigid.AddForce(transform.rotation * Vector2.up * power, ForceMode2D.Impulse);
				collider.enabled = true;
			});
		}

		//ナイフを撃ち出す
		public void Shot(float power) {
			_ShotStream.OnNext(power);
		}
	}
}
