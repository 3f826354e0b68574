/*
 * Scrolls a RawImage's UV rectangle every frame at _Speed per second. The rectangle's size is set
 * once, so the texture tiles at its pixel size across the rect.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityGame.Core;

namespace UnityGame.Utility
{
	/// <summary>
	/// UI用
	/// </summary>
	public class ScrollUVCanvas : MonoBehaviour
	{
		[SerializeField]
		private Vector2 _Speed = Vector2.zero;

		private void Start()
		{
			var rect = gameObject.GetRectTransform();
			var raw = GetComponent<RawImage>();
			var work = raw.uvRect;
			// Example: a rect 640 units wide over a 128-pixel texture gives width 5, so the
			// texture repeats five times.
			work.width = rect.rect.width / raw.texture.width;
			work.height = rect.rect.height / raw.texture.height;
			this.UpdateAsObservable().Subscribe(
				_ =>
				{
					work.x = Mathf.Repeat(work.x + Time.deltaTime * _Speed.x, 1f);
					work.y = Mathf.Repeat(work.y + Time.deltaTime * _Speed.y, 1f);
					raw.uvRect = work;
				});
		}
	}
}
