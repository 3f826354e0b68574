/*
 * In Start, turns off contacts between the two Collider2D references set in the inspector; both
 * must be assigned.
 */
using UnityEngine;

namespace UnityGame.Utility
{
	/// <summary>
	/// 衝突を無視する
	/// 複数のコライダーがついているなら配列にしてUnityEngine.Physics2Dを使用する方が良い
	/// </summary>
	public class IgnoreCollision : MonoBehaviour
	{
		[SerializeField]
		private Collider2D _Collider0;
		[SerializeField]
		private Collider2D _Collider1;

		private void Start()
		{
			Physics2D.IgnoreCollision(_Collider0, _Collider1);
		}
	}
}
