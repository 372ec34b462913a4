// Stand-in for UniRx (reactive extensions for the engine): the observable factories and operators
// the game calls. Operators are handed on to System.Reactive; timers, delays, coroutines and async
// operations run on the engine's frame clock, so every callback runs on the game thread.
using System;
using System.Collections;
using System.Reactive.Disposables;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        /// <summary>Runs the coroutine on the engine (a hidden runner), then emits one Unit and completes.</summary>
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine)
        {
            return Rx.Create<Unit>(observer =>
            {
                var routine = new ObservedRoutine(coroutine(), observer);
                MainThreadDispatcher runner = FrameClock.Runner;
                Coroutine handle = runner.StartCoroutine(routine);
                return Disposable.Create(() =>
                {
                    routine.Cancelled = true;
                    if (handle != null && runner != null) { runner.StopCoroutine(handle); }
                });
            });
        }

        /// <summary>Emits 0 and completes once the given game time has passed.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return Rx.Create<long>(observer => FrameClock.After(dueTime, () =>
            {
                observer.OnNext(0L);
                observer.OnCompleted();
            }));
        }

        /// <summary>Emits 0, 1, 2, … : first after dueTime, then every period of game time.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period)
        {
            return Rx.Create<long>(observer => FrameClock.Periodic(dueTime, period, observer.OnNext));
        }

        /// <summary>Emits the operation once it is done (at once if it already is), then completes.</summary>
        public static IObservable<AsyncOperation> AsObservable(this AsyncOperation asyncOperation)
        {
            return Rx.Create<AsyncOperation>(observer =>
            {
                if (asyncOperation.isDone)
                {
                    observer.OnNext(asyncOperation);
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
                return FrameClock.EachFrame(() =>
                {
                    if (!asyncOperation.isDone) { return true; }
                    observer.OnNext(asyncOperation);
                    observer.OnCompleted();
                    return false;
                });
            });
        }

        public static IObservable<T> AsObservable<T>(this IObservable<T> source)
        {
            return Rx.AsObservable(source);
        }

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector)
        {
            return Rx.Select(source, selector);
        }

        public static IObservable<TResult> SelectMany<T, TResult>(this IObservable<T> source, Func<T, IObservable<TResult>> selector)
        {
            return Rx.SelectMany(source, selector);
        }

        public static IObservable<TResult> SelectMany<T, TResult>(this IObservable<T> source, IObservable<TResult> other)
        {
            return Rx.SelectMany(source, other);
        }

        /// <summary>Emits the last value when the source completes (an error if it had none).</summary>
        public static IObservable<T> Last<T>(this IObservable<T> source)
        {
            return Rx.LastAsync(source);
        }

        /// <summary>The first count values; zero gives an empty sequence, a negative count throws.</summary>
        public static IObservable<T> Take<T>(this IObservable<T> source, int count)
        {
            return Rx.Take(source, count);
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext)
        {
            return Rx.Do(source, onNext);
        }

        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted)
        {
            return Rx.Do(source, _ => { }, onCompleted);
        }

        public static IObservable<T> DoOnError<T>(this IObservable<T> source, Action<Exception> onError)
        {
            return Rx.Do(source, _ => { }, onError);
        }

        /// <summary>Shifts each value and the completion by the given game time; errors pass at once.</summary>
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Rx.Create<T>(observer =>
            {
                var pending = new CompositeDisposable();
                IDisposable subscription = source.Subscribe(System.Reactive.Observer.Create<T>(
                    value =>
                    {
                        IDisposable timer = null;
                        timer = FrameClock.After(dueTime, () =>
                        {
                            pending.Remove(timer);
                            observer.OnNext(value);
                        });
                        pending.Add(timer);
                    },
                    error =>
                    {
                        pending.Dispose();
                        observer.OnError(error);
                    },
                    () => pending.Add(FrameClock.After(dueTime, observer.OnCompleted))));
                return Disposable.Create(() =>
                {
                    subscription.Dispose();
                    pending.Dispose();
                });
            });
        }

        /// <summary>Steps the coroutine for the engine and reports its end or its error to the observer.</summary>
        private sealed class ObservedRoutine : IEnumerator
        {
            private readonly IEnumerator m_inner;
            private readonly IObserver<Unit> m_observer;
            public bool Cancelled;

            public ObservedRoutine(IEnumerator inner, IObserver<Unit> observer)
            {
                m_inner = inner;
                m_observer = observer;
            }

            public object Current { get { return m_inner?.Current; } }

            public bool MoveNext()
            {
                if (Cancelled) { return false; }
                bool more;
                try
                {
                    more = m_inner != null && m_inner.MoveNext();
                }
                catch (Exception e)
                {
                    Cancelled = true;
                    m_observer.OnError(e);
                    return false;
                }
                if (!more)
                {
                    Cancelled = true;
                    m_observer.OnNext(Unit.Default);
                    m_observer.OnCompleted();
                }
                return more;
            }

            public void Reset() { }
        }
    }
}
