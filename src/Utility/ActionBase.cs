using UnityEngine;
using UnityEngine.Events;
using UniRx;

namespace UnityGame.Utility
{
	/// <summary>
	/// Base for behaviours that defer work to the next frame.
	/// </summary>
	public class ActionBase : MonoBehaviour
	{
		/// <summary>
		/// Runs action on the next frame; dropped if this object is destroyed first.
		/// </summary>
		protected void NextFrameAction(UnityAction action)
		{
			Observable.ReturnUnit()
				.DelayFrame(1)
				.Subscribe(_ => action())
				.AddTo(this);
		}
	}
}
