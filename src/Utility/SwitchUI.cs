/*
 * On/off toggle built from a Button: each click flips the value, swaps the sprite and plays the
 * decide sound. OnStream publishes the value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityGame.App;
using UnityGame.App.Manager;

namespace UnityGame.Utility
{
	/// <summary>
	/// スイッチUI
	/// </summary>
	public class SwitchUI : MonoBehaviour
	{
		private ReactiveProperty<bool> _Stream = new ReactiveProperty<bool>();

		[SerializeField]
		private Button _Btn;
		[SerializeField]
		private Sprite _SpriteOn;
		[SerializeField]
		private Sprite _SpriteOff;

		private void Start()
		{
			_Btn.OnClickAsObservable()
				.ThrottleFirst(System.TimeSpan.FromSeconds(0.1f))
				.Subscribe(
				_ =>
				{
					Set(!_Stream.Value);
					SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
				});
		}

		/// <summary>
		/// Callable from code to set the state without sound; the sprite always updates, but the
		/// stream pushes only when the value changes.
		/// </summary>
		public void Set(bool on)
		{
			_Btn.image.sprite = on ? _SpriteOn : _SpriteOff;
			_Stream.Value = on;
		}

		public IObservable<bool> OnStream()
		{
			return _Stream;
		}
	}
}
