using System;
using UniRx;

namespace UnityGame.Utility
{
	/// <summary>
	/// A pooled object: Activate is called on each rent, OnFinishStream emits when it may go back.
	/// </summary>
	public interface IPoolObject<T>
	{
		IObservable<Unit> OnFinishStream();
		void Activate(T param);
	}

	public interface IObservableEx<T>
	{
		IObservable<T> OnStream();
	}
}
