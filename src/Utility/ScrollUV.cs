/*
 * Scrolls the main texture of this object's MeshRenderer material every frame. It moves by _Speed
 * times the frame time, in UV units per second.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace UnityGame.Utility
{
	/// <summary>
	/// UVアニメーション
	/// </summary>
	public class ScrollUV : MonoBehaviour
	{
		[SerializeField]
		private Vector2 _Speed = Vector2.zero;

		private const string MaterialName = "_MainTex";

		private void Start()
		{
			var meshRenderer = GetComponent<MeshRenderer>();
			var mat = meshRenderer.material;

			this.UpdateAsObservable().Subscribe(
				_ =>
				{
					var offset = mat.GetTextureOffset(MaterialName);
					// Repeat keeps the offset in [0,1); e.g. 0.95 plus 0.1 becomes 0.05.
					offset.x = Mathf.Repeat(offset.x + Time.deltaTime * _Speed.x, 1f);
					offset.y = Mathf.Repeat(offset.y + Time.deltaTime * _Speed.y, 1f);
					mat.SetTextureOffset(MaterialName, offset);
				});
		}
	}
}
