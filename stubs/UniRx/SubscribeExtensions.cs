// Stand-in for UniRx (reactive extensions for the engine): Subscribe with delegates.
// It lives in the global namespace on purpose. The game's files say `using UniRx;` and most also say
// `using System;`, where System.Reactive's own Subscribe extensions live; one in UniRx would make those
// calls ambiguous, and a file without `using System;` would find none. Extension classes of the
// global namespace are looked up before imported namespaces, so this one serves every file.
using System;
using System.Runtime.ExceptionServices;

public static class UniRxSubscribeExtensions
{
    public static IDisposable Subscribe<T>(this IObservable<T> source)
    {
        return source.Subscribe(new DelegateObserver<T>(null, null, null));
    }

    public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
    {
        return source.Subscribe(new DelegateObserver<T>(onNext, null, null));
    }

    public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
    {
        return source.Subscribe(new DelegateObserver<T>(onNext, onError, null));
    }

    public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
    {
        return source.Subscribe(new DelegateObserver<T>(onNext, null, onCompleted));
    }

    public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
    {
        return source.Subscribe(new DelegateObserver<T>(onNext, onError, onCompleted));
    }

    /// <summary>Calls the delegates until the sequence ends; an error without a handler is thrown.</summary>
    private sealed class DelegateObserver<T> : IObserver<T>
    {
        private readonly Action<T> m_onNext;
        private readonly Action<Exception> m_onError;
        private readonly Action m_onCompleted;
        private bool m_stopped;

        public DelegateObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            m_onNext = onNext;
            m_onError = onError;
            m_onCompleted = onCompleted;
        }

        public void OnNext(T value)
        {
            if (!m_stopped) { m_onNext?.Invoke(value); }
        }

        public void OnError(Exception error)
        {
            if (m_stopped) { return; }
            m_stopped = true;
            if (m_onError == null) { ExceptionDispatchInfo.Capture(error).Throw(); }
            m_onError(error);
        }

        public void OnCompleted()
        {
            if (m_stopped) { return; }
            m_stopped = true;
            m_onCompleted?.Invoke();
        }
    }
}
