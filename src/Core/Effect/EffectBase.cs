using UnityEngine;
using UnityEngine.Events;

namespace UnityGame.Core.Effect
{
    /// <summary>
    /// Component on each effect prefab. OnFinished is invoked once, _Sec seconds after the
    /// effect is enabled.
    /// </summary>
    public class EffectBase : MonoBehaviour
    {
        [SerializeField]
        private float _Sec = 1f;

        private float _Elapsed;
        private bool _IsFinished;

        public UnityAction OnFinished { get; set; }

        private void OnEnable()
        {
            _Elapsed = 0f;
            _IsFinished = false;
        }

        private void Update()
        {
            if (_IsFinished)
            {
                return;
            }

            _Elapsed += Time.deltaTime;
            if (_Elapsed >= _Sec)
            {
                _IsFinished = true;
                OnFinished?.Invoke();
            }
        }
    }
}
