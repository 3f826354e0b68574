/*
 * Rotates the object about its local forward axis by _Speed degrees each frame while enabled. The
 * step does not scale with frame time.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace UnityGame.Utility
{
	public class SimpleRotation : MonoBehaviour
	{
		[SerializeField]
		private float _Speed;

		private void Start()
		{
			this.UpdateAsObservable().Where(_ => enabled)
				.Subscribe(_ =>
				{
					transform.Rotate(Vector3.forward, _Speed);
				});
		}
	}
}
