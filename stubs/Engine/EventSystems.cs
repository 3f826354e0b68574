// Stand-in for the game engine's API (UnityEngine.EventSystems): EventSystem, event data, handler interfaces, ExecuteEvents. Plain behaviour only.
using System.Linq;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public int pixelDragThreshold = 10;

        // The first enabled EventSystem on an active object in a loaded scene.
        public static EventSystem current
        {
            get { return Engine.Live<EventSystem>().FirstOrDefault(x => x.enabled); }
        }

        // Host-side click: pointer down, up and click on the target, as a tap on it would send them.
        // Refused while no EventSystem is enabled, the target is inactive, or a CanvasGroup on it or
        // above does not block raycasts.
        public static bool HostClick(GameObject target)
        {
            var system = current;
            if (system == null || target == null || !target.activeInHierarchy)
            {
                return false;
            }
            for (var t = target.transform; t != null; t = t.parent)
            {
                if (t.GetComponents<CanvasGroup>().Any(x => !x.blocksRaycasts))
                {
                    return false;
                }
            }
            var data = new PointerEventData(system);
            bool ran = ExecuteEvents.Execute(target, data, ExecuteEvents.pointerDownHandler);
            ran |= ExecuteEvents.Execute(target, data, ExecuteEvents.pointerUpHandler);
            ran |= ExecuteEvents.Execute(target, data, ExecuteEvents.pointerClickHandler);
            return ran;
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown(d as PointerEventData);

        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp(d as PointerEventData);

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(d as PointerEventData);

        // Calls functor on each component of target that implements T; a Behaviour must be active
        // and enabled. True when some handler was called.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null)
            {
                return false;
            }
            var handlers = target.GetComponents<Component>()
                .Where(x => x is T && (!(x is Behaviour b) || b.isActiveAndEnabled))
                .Cast<T>()
                .ToList();
            foreach (var handler in handlers)
            {
                functor(handler, eventData);
            }
            return handlers.Count > 0;
        }
    }
}
