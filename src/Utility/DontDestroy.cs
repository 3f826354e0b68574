/*
 * Marks its GameObject in Awake so it survives scene loads.
 */
using UnityEngine;

namespace UnityGame.Utility
{
	/// <summary>
	/// このスクリプトがついたオブジェクトはシーン遷移で破棄しない
	/// </summary>
	public class DontDestroy : MonoBehaviour
	{
		private void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}
	}
}
