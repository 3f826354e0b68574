// Stand-in for UniRx's triggers (UniRx.Triggers): hidden components that turn the engine's messages into streams. Not UniRx itself.
using System;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;
using RxSubjects = System.Reactive.Subjects;

namespace UniRx.Triggers
{
    /// <summary>
    /// The components added here are internal types; in UniRx they are public
    /// (ObservableUpdateTrigger and the like), so code can fetch them there by type.
    /// </summary>
    public static class ObservableTriggerExtensions
    {
        public static IObservable<Unit> UpdateAsObservable(this Component component) => Stream<UpdateTrigger, Unit>(component);
        public static IObservable<Unit> LateUpdateAsObservable(this Component component) => Stream<LateUpdateTrigger, Unit>(component);
        public static IObservable<Unit> FixedUpdateAsObservable(this Component component) => Stream<FixedUpdateTrigger, Unit>(component);
        public static IObservable<Collider2D> OnTriggerEnter2DAsObservable(this Component component) => Stream<TriggerEnter2DTrigger, Collider2D>(component);
        public static IObservable<Collision2D> OnCollisionEnter2DAsObservable(this Component component) => Stream<CollisionEnter2DTrigger, Collision2D>(component);
        public static IObservable<Collision2D> OnCollisionStay2DAsObservable(this Component component) => Stream<CollisionStay2DTrigger, Collision2D>(component);

        // Emits once and completes when the object is destroyed; at once if it already is.
        public static IObservable<Unit> OnDestroyAsObservable(this Component component)
        {
            return component == null ? Rx.Return(Unit.Default) : Find<DestroyTrigger>(component).Stream;
        }

        private static IObservable<TValue> Stream<TTrigger, TValue>(Component component) where TTrigger : Trigger<TValue>, new()
        {
            return component == null ? Rx.Empty<TValue>() : Find<TTrigger>(component).Stream;
        }

        private static T Find<T>(Component component) where T : Component, new()
        {
            var trigger = component.GetComponent<T>();
            return trigger != null ? trigger : component.gameObject.AddComponent<T>();
        }
    }

    // Subjects are made on first use and never cloned by Instantiate.
    internal abstract class Trigger<T> : MonoBehaviour
    {
        [NonSerialized]
        private RxSubjects.Subject<T> _Subject;

        internal IObservable<T> Stream => _Subject ??= new RxSubjects.Subject<T>();

        protected void Raise(T value) => _Subject?.OnNext(value);

        private void OnDestroy() => _Subject?.OnCompleted();
    }

    internal sealed class UpdateTrigger : Trigger<Unit>
    {
        private void Update() => Raise(Unit.Default);
    }

    internal sealed class LateUpdateTrigger : Trigger<Unit>
    {
        private void LateUpdate() => Raise(Unit.Default);
    }

    internal sealed class FixedUpdateTrigger : Trigger<Unit>
    {
        private void FixedUpdate() => Raise(Unit.Default);
    }

    internal sealed class TriggerEnter2DTrigger : Trigger<Collider2D>
    {
        private void OnTriggerEnter2D(Collider2D other) => Raise(other);
    }

    /// <summary>
    /// Each message gets its own component here, while UniRx handles enter, stay and exit of 2D
    /// triggers in one component, and of 2D collisions in another.
    /// </summary>
    internal sealed class CollisionEnter2DTrigger : Trigger<Collision2D>
    {
        private void OnCollisionEnter2D(Collision2D collision) => Raise(collision);
    }

    internal sealed class CollisionStay2DTrigger : Trigger<Collision2D>
    {
        private void OnCollisionStay2D(Collision2D collision) => Raise(collision);
    }

    internal sealed class DestroyTrigger : MonoBehaviour
    {
        [NonSerialized]
        private RxSubjects.AsyncSubject<Unit> _Subject;

        internal IObservable<Unit> Stream => _Subject ??= new RxSubjects.AsyncSubject<Unit>();

        private void OnDestroy()
        {
            _Subject ??= new RxSubjects.AsyncSubject<Unit>();
            _Subject.OnNext(Unit.Default);
            _Subject.OnCompleted();
        }
    }
}
