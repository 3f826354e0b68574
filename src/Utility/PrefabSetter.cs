/*
 * In Awake, instantiates each prefab in _Lists once, in list order and with no parent, so one
 * component places a group of prefabs into a scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace UnityGame.Utility
{
	/// <summary>
	/// プレハブをシーンに設定する（まとめて設定する場合に利用する）
	/// </summary>
	public class PrefabSetter : MonoBehaviour
	{
		[SerializeField]
		private List<GameObject> _Lists;
		[SerializeField]
		private GameObject _PrefabDebug;

		void Awake()
		{
			_Lists.ForEach(x =>
			{
				Instantiate(x);
			});
		}
	}
}
