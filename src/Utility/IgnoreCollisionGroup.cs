/*
 * Disables collisions between every Collider2D under _Object0 and every Collider2D under _Object1.
 * The pass runs one frame after Start, and again whenever any ICut under either object reports a
 * cut. Each run gathers the current colliders afresh.
 */
using System.Linq;
using UnityEngine;
using UniRx;
using UnityGame.App.Game;
using UnityEngine.Events;

namespace UnityGame.Utility
{
	/// <summary>
	/// 衝突を無視する
	/// グループ化する
	/// ICutについては切られた時に再度実行される
	/// </summary>
	public class IgnoreCollisionGroup : MonoBehaviour
	{
		[SerializeField]
		private GameObject _Object0;
		[SerializeField]
		private GameObject _Object1;

		private void Start()
		{
			// Example: 3 colliders under _Object0 and 2 under _Object1 give 6 IgnoreCollision
			// calls.
			UnityAction ignore = () =>
			{
				var coll0 = _Object0.GetComponentsInChildren<Collider2D>().ToList();
				var coll1 = _Object1.GetComponentsInChildren<Collider2D>().ToList();
				coll0.ForEach(
					x => coll1.ForEach(
						y => Physics2D.IgnoreCollision(x, y)
					)
				);
			};

			// Waiting one frame lets colliders created by other Start calls in this frame be
			// included.
			Observable.ReturnUnit()
				.DelayFrame(1)
				.Subscribe(_ =>
				{
					ignore();
				});

			_Object0.GetComponentsInChildren<ICut>().ToList()
				.ForEach(x =>
					x.OnCutObservable().Subscribe(_ =>
					{
						ignore();
					})
				);

			_Object1.GetComponentsInChildren<ICut>().ToList()
				.ForEach(x =>
					x.OnCutObservable().Subscribe(_ =>
					{
						ignore();
					})
				);
		}
	}
}
