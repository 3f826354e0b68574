// Stand-in for the UniRx library: the operators this game calls, on System.Reactive with the engine's frame clock. Not UniRx itself.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;
using RxSubjects = System.Reactive.Subjects;

namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default = default;

        public override string ToString() => "()";
    }

    public sealed class Subject<T> : IObservable<T>, IObserver<T>
    {
        private readonly RxSubjects.Subject<T> _Inner = new RxSubjects.Subject<T>();

        public void OnNext(T value) => _Inner.OnNext(value);
        public void OnError(Exception error) => _Inner.OnError(error);
        public void OnCompleted() => _Inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => _Inner.Subscribe(observer);
    }

    /// <summary>
    /// Unlike UniRx's ReactiveProperty, this one has no Dispose and no SetValueAndForceNotify, so
    /// an equal value can never reach subscribers.
    /// </summary>
    public class ReactiveProperty<T> : IObservable<T>
    {
        private readonly RxSubjects.BehaviorSubject<T> _Inner;

        public ReactiveProperty() : this(default(T))
        {
        }

        public ReactiveProperty(T initialValue)
        {
            _Inner = new RxSubjects.BehaviorSubject<T>(initialValue);
        }

        public T Value
        {
            get { return _Inner.Value; }
            set
            {
                if (!EqualityComparer<T>.Default.Equals(_Inner.Value, value))
                {
                    _Inner.OnNext(value);
                }
            }
        }

        public IDisposable Subscribe(IObserver<T> observer) => _Inner.Subscribe(observer);
    }

    // The frame clock: time-based operators run on a virtual-time scheduler that follows the frame count,
    // frame-based work waits for a later frame, and results from other threads wait in the inbox for a Tick.
    public static class FrameScheduler
    {
        private static readonly DateTimeOffset Epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
        private static FrameClock _Clock = new FrameClock();
        private static List<(long Tick, Action Run)> _Frames = new List<(long, Action)>();

        internal static ConcurrentQueue<Action> Inbox { get; private set; } = new ConcurrentQueue<Action>();

        internal static IScheduler Scheduler
        {
            get
            {
                _Clock.Sync();
                return _Clock;
            }
        }

        internal static void Sync() => _Clock.Sync();

        internal static void AfterFrames(int frames, Action run)
        {
            if (frames <= 0)
            {
                run();
                return;
            }
            _Frames.Add((Time.frameCount + frames, run));
        }

        internal static void Tick()
        {
            while (Inbox.TryDequeue(out var post))
            {
                Guard(post);
            }
            int i;
            while ((i = _Frames.FindIndex(x => x.Tick <= Time.frameCount)) >= 0)
            {
                var work = _Frames[i];
                _Frames.RemoveAt(i);
                Guard(work.Run);
            }
            _Clock.Run();
        }

        internal static void Reset()
        {
            _Clock = new FrameClock();
            _Frames = new List<(long, Action)>();
            Inbox = new ConcurrentQueue<Action>();
        }

        // Like a message: an exception is recorded and the frame goes on.
        private static void Guard(Action run)
        {
            try
            {
                run();
            }
            catch (Exception e)
            {
                Host.Errors.Add(e);
                Console.Error.WriteLine($"UniRx: {e}");
            }
        }

        private sealed class FrameClock : VirtualTimeScheduler<TimeSpan, TimeSpan>
        {
            protected override TimeSpan Add(TimeSpan absolute, TimeSpan relative) => absolute + relative;
            protected override DateTimeOffset ToDateTimeOffset(TimeSpan absolute) => Epoch + absolute;
            protected override TimeSpan ToRelative(TimeSpan timeSpan) => timeSpan;

            // The frame's time as frameCount whole frames (Time.time itself drifts as a float sum), so
            // that Delay(1.5 s) fires after exactly 90 frames.
            internal void Sync()
            {
                var now = TimeSpan.FromTicks(Time.frameCount * (long)Math.Round(Time.deltaTime * 1e7));
                if (now > Clock)
                {
                    Clock = now;
                }
            }

            internal void Run()
            {
                Sync();
                IScheduledItem<TimeSpan> next;
                while ((next = GetNext()) != null && next.DueTime <= Clock)
                {
                    Guard(next.Invoke);
                }
            }
        }
    }

    public static class Observable
    {
        public static IObservable<T> Return<T>(T value) => Rx.Return(value);
        public static IObservable<Unit> ReturnUnit() => Rx.Return(Unit.Default);
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector) => Rx.Select(source, selector);
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);
        public static IObservable<T> Merge<T>(this IObservable<T> source, IObservable<T> other) => Rx.Merge(source, other);
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) => Timed(source, (s, c) => Rx.Delay(s, dueTime, c));
        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) => Timed(source, (s, c) => Rx.Timeout(s, dueTime, c));

        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Rx.Create<T>(o =>
            {
                var open = DateTimeOffset.MinValue;
                return System.ObservableExtensions.Subscribe(source, x =>
                {
                    var now = FrameScheduler.Scheduler.Now;
                    if (now >= open)
                    {
                        open = now + dueTime;
                        o.OnNext(x);
                    }
                }, o.OnError, o.OnCompleted);
            });
        }

        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount)
        {
            return Rx.Create<T>(o =>
            {
                var cancel = new BooleanDisposable();
                Action<Action> later = run => FrameScheduler.AfterFrames(frameCount, () =>
                {
                    if (!cancel.IsDisposed)
                    {
                        run();
                    }
                });
                var subscription = System.ObservableExtensions.Subscribe(source, x => later(() => o.OnNext(x)), o.OnError, () => later(o.OnCompleted));
                return new CompositeDisposable(subscription, cancel);
            });
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source) => System.ObservableExtensions.Subscribe(source);
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => System.ObservableExtensions.Subscribe(source, onNext);
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) => System.ObservableExtensions.Subscribe(source, onNext, onError);

        // Disposed when the component's object is destroyed (at once if it already is).
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            if (component == null)
            {
                disposable.Dispose();
                return disposable;
            }
            System.ObservableExtensions.Subscribe(Triggers.ObservableTriggerExtensions.OnDestroyAsObservable(component), _ => disposable.Dispose());
            return disposable;
        }

        public static IObservable<AsyncOperation> AsObservable(this AsyncOperation operation)
        {
            return Rx.Create<AsyncOperation>(o =>
            {
                Action<AsyncOperation> done = x =>
                {
                    o.OnNext(x);
                    o.OnCompleted();
                };
                if (operation.isDone)
                {
                    done(operation);
                    return Disposable.Empty;
                }
                operation.completed += done;
                return Disposable.Create(() => operation.completed -= done);
            });
        }

        public static IObservable<Unit> OnClickAsObservable(this Button button)
        {
            return Rx.Create<Unit>(o =>
            {
                UnityAction click = () => o.OnNext(Unit.Default);
                button.onClick.AddListener(click);
                return Disposable.Create(() => button.onClick.RemoveListener(click));
            });
        }

        // The clock is brought to this frame on subscribe and on each value, so that a
        // delay counts from the frame it starts in.
        private static IObservable<T> Timed<T>(IObservable<T> source, Func<IObservable<T>, IScheduler, IObservable<T>> op)
        {
            return Rx.Defer(() => op(Rx.Do(source, _ => FrameScheduler.Sync()), FrameScheduler.Scheduler));
        }
    }
}
