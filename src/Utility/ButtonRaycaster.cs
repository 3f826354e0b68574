/*
 * Forwards pointer, select, deselect and submit events that reach this object to TargetButton's
 * GameObject, so a tap anywhere on a wider area, such as a box or a line, acts on the button. Each
 * explicit interface method calls the matching handler on the button through
 * ExecuteEvents.Execute. It hands over the same event data this object received. TargetButton must
 * be set before any event arrives.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityGame.Utility
{
	/// <summary>
	/// ボタンのレイキャスト対象外の部分もレイキャストに反応させる
	/// BoxやLine単位でタップ判定を取るのに使う
	/// </summary>
	public class ButtonRaycaster :
	MonoBehaviour,
	IPointerDownHandler,
	IPointerUpHandler,
	IPointerClickHandler,
	IPointerEnterHandler,
	IPointerExitHandler,
	ISelectHandler,
	IDeselectHandler,
	ISubmitHandler
	{
		/// <summary>
		/// Must be assigned before the first event, since every handler reads
		/// TargetButton.gameObject directly.
		/// </summary>
		public UnityEngine.UI.Button TargetButton { get; set; }

		void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
		{
			// The null event argument is never read: the lambda passes the captured eventData, so
			// the button sees this pointer's own position and press state.
			ExecuteEvents.Execute<IPointerDownHandler>(TargetButton.gameObject, null,
				(target, ev) => target.OnPointerDown(eventData));
		}

		void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
		{
			ExecuteEvents.Execute<IPointerUpHandler>(TargetButton.gameObject, null,
				(target, ev) => target.OnPointerUp(eventData));
		}

		void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
		{
			ExecuteEvents.Execute<IPointerClickHandler>(TargetButton.gameObject, null,
				(target, ev) => target.OnPointerClick(eventData));
		}

		void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
		{
			ExecuteEvents.Execute<IPointerEnterHandler>(TargetButton.gameObject, null,
				(target, ev) => target.OnPointerEnter(eventData));
		}

		void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
		{
			ExecuteEvents.Execute<IPointerExitHandler>(TargetButton.gameObject, null,
				(target, ev) => target.OnPointerExit(eventData));
		}

		void ISelectHandler.OnSelect(BaseEventData eventData)
		{
			ExecuteEvents.Execute<ISelectHandler>(TargetButton.gameObject, null,
				(target, ev) => target.OnSelect(eventData));
		}

		void IDeselectHandler.OnDeselect(BaseEventData eventData)
		{
			ExecuteEvents.Execute<IDeselectHandler>(TargetButton.gameObject, null,
				(target, ev) => target.OnDeselect(eventData));
		}

		void ISubmitHandler.OnSubmit(BaseEventData eventData)
		{
			ExecuteEvents.Execute<ISubmitHandler>(TargetButton.gameObject, null,
				(target, ev) => target.OnSubmit(eventData));
		}
	}
}
