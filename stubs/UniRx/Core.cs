// Stand-in for UniRx (reactive extensions for the engine): Unit, Subject, CompositeDisposable, the
// message broker and AddTo, which disposes a subscription with a destroyed engine object.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    [Serializable]
    public struct Unit : IEquatable<Unit>
    {
        public static Unit Default { get { return default(Unit); } }

        public bool Equals(Unit other) { return true; }
        public override bool Equals(object obj) { return obj is Unit; }
        public override int GetHashCode() { return 0; }
        public override string ToString() { return "()"; }
        public static bool operator ==(Unit a, Unit b) { return true; }
        public static bool operator !=(Unit a, Unit b) { return false; }
    }

    /// <summary>An observable and observer in one; values go to every current subscriber.</summary>
    public class Subject<T> : IObserver<T>, IObservable<T>, IDisposable
    {
        private readonly System.Reactive.Subjects.Subject<T> m_inner = new System.Reactive.Subjects.Subject<T>();

        public bool HasObservers { get { return m_inner.HasObservers; } }

        public void OnNext(T value) { m_inner.OnNext(value); }
        public void OnError(Exception error) { m_inner.OnError(error); }
        public void OnCompleted() { m_inner.OnCompleted(); }
        public IDisposable Subscribe(IObserver<T> observer) { return m_inner.Subscribe(observer); }
        public void Dispose() { m_inner.Dispose(); }
    }

    /// <summary>A group of disposables disposed together; one added after disposal is disposed at once.</summary>
    public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        private readonly List<IDisposable> m_items = new List<IDisposable>();

        public CompositeDisposable() { }

        public CompositeDisposable(params IDisposable[] disposables)
        {
            m_items.AddRange(disposables);
        }

        public bool IsDisposed { get; private set; }
        public int Count { get { return m_items.Count; } }
        public bool IsReadOnly { get { return false; } }

        public void Add(IDisposable item)
        {
            if (item == null) { return; }
            if (IsDisposed) { item.Dispose(); return; }
            m_items.Add(item);
        }

        /// <summary>Removes and disposes the item.</summary>
        public bool Remove(IDisposable item)
        {
            if (item == null || !m_items.Remove(item)) { return false; }
            item.Dispose();
            return true;
        }

        /// <summary>Disposes and removes every item; later additions are kept.</summary>
        public void Clear()
        {
            IDisposable[] items = m_items.ToArray();
            m_items.Clear();
            foreach (IDisposable item in items) { item.Dispose(); }
        }

        public void Dispose()
        {
            if (IsDisposed) { return; }
            IsDisposed = true;
            Clear();
        }

        public bool Contains(IDisposable item) { return m_items.Contains(item); }
        public void CopyTo(IDisposable[] array, int arrayIndex) { m_items.CopyTo(array, arrayIndex); }
        public IEnumerator<IDisposable> GetEnumerator() { return new List<IDisposable>(m_items).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public interface IMessageBroker
    {
        void Publish<T>(T message);
        IObservable<T> Receive<T>();
    }

    /// <summary>In-process publish and subscribe by message type (the static type given to Publish).</summary>
    public class MessageBroker : IMessageBroker, IDisposable
    {
        public static readonly IMessageBroker Default = new MessageBroker();

        private readonly Dictionary<Type, object> m_subjects = new Dictionary<Type, object>();

        public void Publish<T>(T message)
        {
            FrameClock.Ensure();
            if (m_subjects.TryGetValue(typeof(T), out object subject)) { ((Subject<T>)subject).OnNext(message); }
        }

        public IObservable<T> Receive<T>()
        {
            FrameClock.Ensure();
            if (!m_subjects.TryGetValue(typeof(T), out object subject))
            {
                subject = new Subject<T>();
                m_subjects[typeof(T)] = subject;
            }
            return ((Subject<T>)subject).AsObservable();
        }

        public void Dispose()
        {
            foreach (object subject in m_subjects.Values) { ((IDisposable)subject).Dispose(); }
            m_subjects.Clear();
        }

        /// <summary>Drops the default broker's subscribers (the engine was reset for a new run).</summary>
        internal static void ResetDefault()
        {
            ((MessageBroker)Default).m_subjects.Clear();
        }
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        /// <summary>Disposes the subscription when the game object is destroyed.</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            return DisposeWith(disposable, gameObject);
        }

        /// <summary>Disposes the subscription when the component (or its game object) is destroyed.</summary>
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            return DisposeWith(disposable, component);
        }

        private static T DisposeWith<T>(T disposable, UnityEngine.Object owner) where T : IDisposable
        {
            if (owner == null)
            {
                disposable.Dispose();
                return disposable;
            }
            // Checked before the frame's timers, so a timer never fires for a destroyed owner.
            FrameClock.EachFrame(() =>
            {
                if (owner != null) { return true; }
                disposable.Dispose();
                return false;
            }, true);
            return disposable;
        }
    }
}
