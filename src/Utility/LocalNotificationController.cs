/*
 * Schedules a local notification with text from TextData when the app pauses. It cancels that
 * notification on resume and at Start, always under the same number.
 */
using UnityEngine;

namespace UnityGame.Utility
{
	public class LocalNotificationController : MonoBehaviour
	{
		private const string MessageId = "LocalNotification";
		private const int LocalNotificationNo = 1;

		private void Start()
		{
			// Clears a notification left under this number by an earlier pause.
			Plugins.CancelLocalNotification(LocalNotificationNo);
		}

		public void OnApplicationPause(bool pause)
		{
			if (pause)
			{
				var msg = TextData.Get(MessageId);
				Plugins.SendLocalNotification(0, LocalNotificationNo, Application.productName, msg,
					LocalNotificationNo);
			}
			else
			{
				Plugins.CancelLocalNotification(LocalNotificationNo);
			}
		}
	}
}
