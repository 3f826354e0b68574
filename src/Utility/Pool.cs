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
		private readonly Transform _ParenTransform;

		public Pool(Transform parenTransform, GameObject prefab)
		{
			_ParenTransform = parenTransform;
			_Prefab = prefab;
		}

		/// <summary>
		/// Called when the pool has no spare instance. The prefab needs a T component, otherwise
		/// null is returned.
		/// </summary>
		protected override T CreateInstance()
		{
			var go = GameObject.Instantiate(_Prefab);
			// New instances start under the given parent.
			go.transform.SetParent(_ParenTransform);
			return go.GetComponent<T>();
		}
	}
}
