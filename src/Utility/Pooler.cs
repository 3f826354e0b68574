/*
 * Base component that owns a Pool of T1 built from the prefab the subclass supplies. It preloads
 * in Awake and disposes the pool when destroyed. Activate rents an instance and lets the caller
 * configure it into a T2. It then gives that T2 to the instance's IPoolObject<T2>, whose first
 * finish signal moves it back under this Pooler and returns it.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace UnityGame.Utility
{
	/// <summary>
	/// プールコンポーネント
	/// </summary>
	public abstract class Pooler<T1, T2> : MonoBehaviour where T1 : Component
	{
		public delegate T2 SettingDelegate(T1 arg0);

		[SerializeField]
		private int _PoolNum = 10;

		private Pool<T1> _Pool;

		protected abstract GameObject GetPrefab();

		private void Awake()
		{
			var prefab = GetPrefab();
			_Pool = new Pool<T1>(transform, prefab);
			// Subscribe is what starts the preload; _PoolNum is both the total and the per-frame
			// count.
			_Pool.PreloadAsync(_PoolNum, _PoolNum).Subscribe();
			this.OnDestroyAsObservable().Subscribe(
				_ =>
				{
					_Pool.Dispose();
					_Pool = null;
				});
		}

		public T1 Activate(SettingDelegate act)
		{
			var go = _Pool.Rent();
			var comp = go.GetComponent<IPoolObject<T2>>();
			if (comp != null)
			{
				// Take(1) allows one return per rental; a new subscription is made on each
				// Activate and is disposed with this component.
				comp.OnFinishStream()
					.Take(1)
					.Subscribe(
						_ =>
						{
							go.transform.SetParent(transform);
							_Pool.Return(go);
						}
					)
					.AddTo(this);
			}
			// act configures the rented object, and its result is passed to the object's Activate
			// when it has one.
			var param = act(go);
			comp?.Activate(param);
			return go;
		}
	}
}
