// Stand-in for the game engine's UnityEngine.Events: UnityAction and UnityEvent with zero to four
// arguments. Listeners are kept in order and called by Invoke; a listener that throws is logged
// and the rest still run.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> listeners = new List<Delegate>();

        public void RemoveAllListeners() => listeners.Clear();

        public int GetPersistentEventCount() => 0;

        /// <summary>Stand-in: how many listeners are attached.</summary>
        public int ListenerCount => listeners.Count;

        protected void Add(Delegate d) => listeners.Add(d);

        protected void Remove(Delegate d) => listeners.Remove(d);

        protected void Call(params object[] args)
        {
            foreach (Delegate d in listeners.ToArray())
            {
                try
                {
                    d.DynamicInvoke(args);
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }

        /// <summary>
        /// Stand-in for the engine's copy of the persistent (inspector) listeners: a listener on an
        /// object that was copied too is pointed at the copy.
        /// </summary>
        internal void CopyListenersTo(UnityEventBase other, Func<Object, Object> copyOf = null)
        {
            other.listeners.Clear();
            foreach (Delegate d in listeners)
            {
                Object copy = copyOf != null && d.Target is Object target ? copyOf(target) : null;
                other.listeners.Add(copy != null && !ReferenceEquals(copy, d.Target) ? Delegate.CreateDelegate(d.GetType(), copy, d.Method) : d);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() => Call();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) => Call(arg0);
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) => Call(arg0, arg1);
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => Call(arg0, arg1, arg2);
    }
}
