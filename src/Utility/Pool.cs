/*
 * Object pool on UniRx's ObjectPool. Each new instance is a clone of the prefab, moved under the
 * given parent. The pool hands back the T component on that clone.
 */
using UnityEngine;
using UniRx.Toolkit;

namespace UnityGame.Utility
{
	/// <summary>
	/// プール機能
	/// </summary>
	public class Pool<T> : ObjectPool<T> where T : Component
	{
		private readonly GameObject _Prefab;
		private readonly Transform _ParentTransform;

		public Pool(Transform parentTransform, GameObject prefab)
		{
			_ParentTransform = parentTransform;
			_Prefab = prefab;
		}

		protected override T CreateInstance()
		{
			var go = GameObject.Instantiate(_Prefab);
			go.transform.SetParent(_ParentTransform);
			return go.GetComponent<T>();
		}
	}
}
