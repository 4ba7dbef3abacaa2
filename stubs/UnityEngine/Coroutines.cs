// Stand-in for the game engine's yield instructions: Coroutine, WaitForSeconds(Realtime),
// WaitUntil, WaitWhile, WaitForEndOfFrame, WaitForFixedUpdate, CustomYieldInstruction and
// AsyncOperation. EngineLoop runs them.
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Wait objects that hold only their settings; the custom ones answer keepWaiting themselves,
    /// and the rest are data for the coroutine runner.
    /// </summary>
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            Owner = owner;
            Root = root;
            MethodName = methodName;
        }

        internal MonoBehaviour Owner { get; }
        internal IEnumerator Root { get; }
        internal string MethodName { get; }
        internal bool Finished { get; set; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    /// <summary>As the engine's: counted from the first wait, ready again once it has finished,
    /// so an instance that is yielded on every pass waits its time on each.</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float seconds;
        private float until = -1;
        public WaitForSecondsRealtime(float time) { seconds = time; }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0)
                    until = Time.realtimeSinceStartup + seconds;
                bool wait = Time.realtimeSinceStartup < until;
                if (!wait)
                    Reset();
                return wait;
            }
        }

        public override void Reset() { until = -1; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool done;

        public virtual bool isDone => done;
        /// <summary>
        /// Only 0 or 1 in this stub; Unity's progress also passes through values between.
        /// </summary>
        public virtual float progress => done ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }

        /// <summary>
        /// A handler added after Complete is never called here, whereas Unity calls it at once.
        /// </summary>
        public event Action<AsyncOperation> completed;

        /// <summary>Called by whatever the operation stands for, once it has finished.</summary>
        protected internal void Complete()
        {
            done = true;
            completed?.Invoke(this);
        }
    }
}
