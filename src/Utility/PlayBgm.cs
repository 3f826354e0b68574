/*
 * Each time the object is enabled, plays the chosen BGM through NextFrameAction. Nothing plays
 * when no SoundManager instance exists.
 */
using UnityEngine;
using UniRx;
using UnityGame.App.Manager;
using UnityEngine.Events;

namespace UnityGame.Utility
{
	/// <summary>
	/// シーン開始時にBGM再生するのに使う
	/// </summary>
	public class PlayBgm : ActionBase
	{
		[SerializeField]
		private SoundManager.Bgm _Bgm;

		private void OnEnable()
		{
			NextFrameAction(() =>
			{
				SoundManager.Instance?.PlayBgm(_Bgm, 1f);
			});
		}
	}
}
