// Stand-in for UniRx: hands on to System.Reactive; FromCoroutine runs on the engine's coroutines through a
// hidden main-thread dispatcher, as UniRx does in Unity.
using System;
using System.Collections;
using System.Reactive.Disposables;
using System.Threading;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    /// <summary>
    /// Return, Select and SelectMany hand on to System.Reactive. FromCoroutine runs the coroutine
    /// on a dispatcher object that is made on first use and kept across scene loads. The observer
    /// gets only what the coroutine sends through the notifier. Disposing the subscription stops
    /// the coroutine at its next step.
    /// </summary>
    public static class Observable
    {
        public static IObservable<T> Return<T>(T value)
        {
            return Rx.Return(value);
        }

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector)
        {
            return Rx.Select(source, selector);
        }

        public static IObservable<TResult> SelectMany<T, TResult>(this IObservable<T> source, Func<T, IObservable<TResult>> selector)
        {
            return Rx.SelectMany(source, selector);
        }

        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine)
        {
            return new FromCoroutineObservable<T>(coroutine);
        }

        private sealed class FromCoroutineObservable<T> : IObservable<T>
        {
            private readonly Func<IObserver<T>, IEnumerator> m_Coroutine;

            internal FromCoroutineObservable(Func<IObserver<T>, IEnumerator> coroutine)
            {
                m_Coroutine = coroutine;
            }

            public IDisposable Subscribe(IObserver<T> observer)
            {
                var cancel = new CancellationDisposable();
                var notifier = new Notifier<T>(observer, cancel);
                MainThreadDispatcher.StartRoutine(Run(m_Coroutine(notifier), notifier, cancel.Token));
                return cancel;
            }

            // As UniRx: stops when the subscription is disposed, and an exception becomes OnError. One that
            // nobody can take any more (the subscriber's own OnNext threw and dropped the subscription) is
            // left to the engine, which logs it as Unity logs an exception in a coroutine.
            private static IEnumerator Run(IEnumerator routine, Notifier<T> notifier, CancellationToken token)
            {
                while (true)
                {
                    bool hasNext;
                    try
                    {
                        hasNext = routine.MoveNext();
                    }
                    catch (Exception e)
                    {
                        if (token.IsCancellationRequested)
                            throw;
                        notifier.OnError(e);
                        yield break;
                    }
                    if (!hasNext)
                        yield break;
                    yield return routine.Current;
                    if (token.IsCancellationRequested)
                        yield break;
                }
            }
        }

        private sealed class Notifier<T> : IObserver<T>
        {
            private readonly IObserver<T> m_Observer;
            private readonly IDisposable m_Subscription;
            private int m_Stopped;

            internal Notifier(IObserver<T> observer, IDisposable subscription)
            {
                m_Observer = observer;
                m_Subscription = subscription;
            }

            public void OnNext(T value)
            {
                if (Volatile.Read(ref m_Stopped) == 0)
                    m_Observer.OnNext(value);
            }

            public void OnError(Exception error)
            {
                if (Interlocked.Exchange(ref m_Stopped, 1) != 0)
                    return;
                try
                {
                    m_Observer.OnError(error);
                }
                finally
                {
                    m_Subscription.Dispose();
                }
            }

            public void OnCompleted()
            {
                if (Interlocked.Exchange(ref m_Stopped, 1) != 0)
                    return;
                try
                {
                    m_Observer.OnCompleted();
                }
                finally
                {
                    m_Subscription.Dispose();
                }
            }
        }
    }

    // Hidden, kept across scene loads, as UniRx's MainThreadDispatcher: runs the coroutines.
    internal sealed class MainThreadDispatcher : MonoBehaviour
    {
        private static MainThreadDispatcher s_Instance;

        internal static void StartRoutine(IEnumerator routine)
        {
            if (s_Instance == null)
            {
                var go = new GameObject("MainThreadDispatcher");
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<MainThreadDispatcher>();
            }
            s_Instance.StartCoroutine(routine);
        }

    }
}
