/*
 * Static helpers that act on the scene's EventSystem, looked up with FindObjectOfType on every
 * call. They enable or disable it, change its drag threshold, and lock input while the handheld
 * activity indicator shows.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityGame.Utility
{
	public class EventSystemController
	{
		/// <summary>
		/// Holds the threshold captured on the first SetDragThreshold call.
		/// </summary>
		private static int? _DefaultDragThreshold;

		public static bool IsEnable { set { Object.FindObjectOfType<EventSystem>().enabled = value; } }

		public static void SetDragThreshold(int val = -1)
		{
			var eventSystem = Object.FindObjectOfType<EventSystem>();
			if (_DefaultDragThreshold == null)
			{
				_DefaultDragThreshold = eventSystem.pixelDragThreshold;
			}
			// Example: SetDragThreshold(30) sets 30; SetDragThreshold() or a value of 0 restores
			// the first value seen.
			if (0 < val)
			{
				eventSystem.pixelDragThreshold = val;
			}
			else
			{
				eventSystem.pixelDragThreshold = _DefaultDragThreshold.Value;
			}
		}

		public static void SetLock(bool isLock)
		{
			IsEnable = !isLock;
			if (isLock)
			{
				Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
				Handheld.StartActivityIndicator();
			}
			else
			{
				Handheld.StopActivityIndicator();
			}
		}
	}
}
