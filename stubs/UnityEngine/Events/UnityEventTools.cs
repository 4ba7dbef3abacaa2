// Stand-in for the engine editor's UnityEventTools: what the inspector stores when a prefab's event
// calls a method with a fixed int argument (a persistent call). The call keeps its argument, and
// Instantiate points it at the copy of its target, as with the other listeners.
using UnityEngine.Events;

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddIntPersistentListener(UnityEventBase unityEvent, UnityAction<int> call, int argument)
            => unityEvent.listeners.Add(new UnityAction(new PersistentIntCall(call, argument).Invoke));
    }
}

namespace UnityEngine.Events
{
    /// <summary>A method and the int argument it is called with.</summary>
    internal sealed class PersistentIntCall
    {
        internal readonly UnityAction<int> Call;
        private readonly int argument;

        internal PersistentIntCall(UnityAction<int> call, int argument)
        {
            Call = call;
            this.argument = argument;
        }

        internal void Invoke() => Call(argument);

        /// <summary>The same call on another object of the method's class.</summary>
        internal UnityAction Retarget(Object target)
            => new PersistentIntCall((UnityAction<int>)System.Delegate.CreateDelegate(typeof(UnityAction<int>), target, Call.Method), argument).Invoke;
    }
}
