/*
 * Holds a Font assigned in the inspector and exposes it read-only through Data.
 */
using UnityEngine;

namespace UnityGame.Utility
{
	/// <summary>
	/// アセットバンドルにしたフォントの管理用
	/// </summary>
	public class FontAsset : MonoBehaviour
	{
		[SerializeField]
		private Font _Font;
		public Font Data { get { return _Font; } }
	}
}
