using UnityEngine;
using UnityEngine.Events;
using UniRx;

namespace UnityGame.Utility
{
	/// <summary>
	/// In UnityGame.Utility: PlayBgm (in this namespace) uses it without importing UnityGame.Core.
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
