// Stand-in for the game engine's UnityEngine.Events: UnityAction and UnityEvent with zero to four
// arguments. Listeners are kept in order and called by Invoke; a listener that throws is logged
// and the rest still run. UnityEditor.Events.UnityEventTools stands in for the editor's persistent
// calls with a fixed argument, with which the host wires the prefabs' controls.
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
                    if (d.Target is FixedArgumentCall fixedCall)
                        fixedCall.Invoke();
                    else
                        d.DynamicInvoke(args);
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }

        /// <summary>A persistent call with a fixed argument: the method gets that argument, whatever the event passes.</summary>
        internal sealed class FixedArgumentCall
        {
            internal readonly Delegate Method;
            internal readonly object Argument;

            internal FixedArgumentCall(Delegate method, object argument)
            {
                Method = method;
                Argument = argument;
            }

            internal Action AsListener => Invoke;

            internal void Invoke() => Method.DynamicInvoke(Argument);
        }

        internal void AddFixedArgumentCall(Delegate method, object argument) => Add(new FixedArgumentCall(method, argument).AsListener);

        /// <summary>Stand-in for the engine's copy of the persistent (inspector) listeners.</summary>
        internal void CopyListenersTo(UnityEventBase other)
        {
            other.listeners.Clear();
            other.listeners.AddRange(listeners);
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

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    /// <summary>Stand-in for the editor's persistent calls with a fixed argument (a prefab's control calling a method with a value).</summary>
    public static class UnityEventTools
    {
        public static void AddIntPersistentListener(UnityEventBase unityEvent, UnityAction<int> call, int argument) => unityEvent.AddFixedArgumentCall(call, argument);

        public static void AddFloatPersistentListener(UnityEventBase unityEvent, UnityAction<float> call, float argument) => unityEvent.AddFixedArgumentCall(call, argument);
    }
}
