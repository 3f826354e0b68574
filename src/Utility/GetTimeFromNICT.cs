/*
 * Fetches the current time from a public time server over HTTP at Start and publishes it on a
 * ReactiveProperty that OnStream exposes. GetWWW replaces the shared _DateTime and pushes it with
 * Error at once when there is no network, or when the request fails or times out. On success it
 * marks the result OK and hands the body to the Start callback, which turns the server's st value
 * into a UTC date and pushes it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using LitJson;
using UnityGame.App;

namespace UnityGame.Utility
{
	/// <summary>
	/// サーバーから現在時刻を取得する
	/// HTTPで取得するのを前提に作成スクリプトです
	/// </summary>
	public class GetTimeFromNICT : MonoBehaviour, IObservableEx<GetTimeFromNICT.DateTime>
	{
		private const float TimeoutSec = 10;
		private const string Url = "https://ntp-a1.nict.go.jp/cgi-bin/json";

		/// <summary>
		/// Shared between GetWWW and the Start callback; a new instance is made per request, so
		/// each push carries a fresh object.
		/// </summary>
		private DateTime _DateTime;
		private ReactiveProperty<DateTime> _Stream = new ReactiveProperty<DateTime>();

		public enum WWWStatus
		{
			None,
			OK,
			Error,
		}

		[Serializable]
		private class JsonData
		{
			public string id = "";
			public double it;
			public double st;
			public int leap;
			public long next;
			public int step;
		}

		public class DateTime
		{
			public WWWStatus Status { get; set; }

			public System.DateTime NowDate { get; set; }
		}

		private void Start()
		{
			GetWWW(Url,
				(string json) =>
				{
					var data = JsonMapper.ToObject<JsonData>(json);
					// st is read as seconds since the Unix epoch; e.g. st = 90.5 gives the epoch
					// plus 90.5 seconds, fractions kept.
					_DateTime.NowDate = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
					_DateTime.NowDate = _DateTime.NowDate.AddSeconds(data.st);
					Debug.Log(_DateTime.NowDate);
					_Stream.Value = _DateTime;
				});
		}

		private void GetWWW(string url, UnityEngine.Events.UnityAction<string> cb)
		{
			_DateTime = new DateTime();

			// When offline, Status becomes Error and is pushed to the stream.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				_DateTime.Status = WWWStatus.Error;
				_Stream.Value = _DateTime;
				return;
			}

			ObservableWWW
				.GetWWW(url)
				.Timeout(TimeSpan.FromSeconds(TimeoutSec))
				.Subscribe(
					(www) =>
					{
						Debug.Log(www.text);
						_DateTime.Status = WWWStatus.OK;

						// Status is already OK here, so the callback only fills NowDate and
						// pushes; with no callback a success is never pushed.
						cb?.Invoke(www.text);
					},
					(ex) =>
					{
						// On failure, or after TimeoutSec, Status becomes Error and is pushed to
						// the stream.
						_DateTime.Status = WWWStatus.Error;
						_Stream.Value = _DateTime;
					}
				);
		}

		IObservable<DateTime> IObservableEx<DateTime>.OnStream()
		{
			return _Stream;
		}
	}
}
