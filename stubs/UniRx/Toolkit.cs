// Stand-in for UniRx's ObjectPool (UniRx.Toolkit): pooled components whose objects are inactive while pooled. Not UniRx itself.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx.Toolkit
{
    public abstract class ObjectPool<T> : IDisposable where T : Component
    {
        private readonly Queue<T> _Items = new Queue<T>();

        protected abstract T CreateInstance();

        // A pooled instance (destroyed ones are skipped) or a new one, activated; null when none can be made.
        public T Rent()
        {
            T instance = null;
            while (IsNull(instance) && _Items.Count > 0)
            {
                instance = _Items.Dequeue();
            }
            if (IsNull(instance))
            {
                instance = CreateInstance();
            }
            if (IsNull(instance))
            {
                return null;
            }
            instance.gameObject.SetActive(true);
            return instance;
        }

        public void Return(T instance)
        {
            if (IsNull(instance) || _Items.Contains(instance))
            {
                return;
            }
            instance.gameObject.SetActive(false);
            _Items.Enqueue(instance);
        }

        // Fills the pool up to preloadCount, making at most threshold per frame (the first batch at
        // once), then emits Unit and completes.
        public IObservable<Unit> PreloadAsync(int preloadCount, int threshold)
        {
            return Rx.Create<Unit>(o =>
            {
                var cancel = new BooleanDisposable();
                var target = preloadCount;
                Action step = null;
                step = () =>
                {
                    if (cancel.IsDisposed)
                    {
                        return;
                    }
                    for (int i = 0; i < Math.Max(1, threshold) && _Items.Count < target; i++)
                    {
                        var instance = CreateInstance();
                        if (IsNull(instance))
                        {
                            target = 0;
                            break;
                        }
                        Return(instance);
                    }
                    if (_Items.Count < target)
                    {
                        FrameScheduler.AfterFrames(1, step);
                        return;
                    }
                    o.OnNext(Unit.Default);
                    o.OnCompleted();
                };
                step();
                return cancel;
            });
        }

        // Destroys the pooled (not the rented) objects.
        public void Dispose()
        {
            while (_Items.Count > 0)
            {
                var instance = _Items.Dequeue();
                if (!IsNull(instance))
                {
                    UnityEngine.Object.Destroy(instance.gameObject);
                }
            }
        }

        private static bool IsNull(T instance) => (UnityEngine.Object)instance == null;
    }
}
