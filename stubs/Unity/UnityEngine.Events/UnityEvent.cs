// Stand-in for Unity's UnityEngine.Events (the engine can't be had here): runtime listeners called in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();
    }

    /// <summary>
    /// Unlike Unity's UnityEvent, this stub has no RemoveListener, so listeners leave only through
    /// RemoveAllListeners.
    /// </summary>
    public abstract class UnityEventBase<TAction> : UnityEventBase where TAction : Delegate
    {
        protected readonly List<TAction> m_Listeners = new List<TAction>();

        public void AddListener(TAction call)
        {
            m_Listeners.Add(call);
        }

        public override void RemoveAllListeners()
        {
            m_Listeners.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke()
        {
            foreach (UnityAction call in m_Listeners.ToArray())
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_Listeners.ToArray())
                call(arg0);
        }
    }
}
