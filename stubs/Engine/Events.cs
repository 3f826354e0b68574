// Stand-in for the game engine's API (UnityEngine.Events): UnityAction delegates and UnityEvent. Plain behaviour only.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> _Calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _Calls.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            _Calls.RemoveAll(x => x == call);
        }

        // Listeners added or removed while invoking take effect on the next Invoke.
        public void Invoke()
        {
            foreach (var call in _Calls.ToArray())
            {
                call?.Invoke();
            }
        }
    }
}
