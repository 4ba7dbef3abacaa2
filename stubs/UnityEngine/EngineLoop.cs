// Stand-in for the game engine's player loop (not an engine API): keeps the scene's root
// objects, calls the MonoBehaviour messages (Awake, OnEnable, Start, FixedUpdate, Update,
// LateUpdate, OnDisable, OnDestroy, OnApplicationQuit), runs coroutines and Invoke timers, runs
// work posted from other threads on the main thread, and destroys objects at the end of a frame.
// The host drives it with RunFrame/Run; tests use Reset between runs.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private class Routine
        {
            public Coroutine Handle;
            public readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
            public Func<bool> Ready;
            public int SteppedFrame = -1;
        }

        private class InvokeTimer
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Repeat;
        }

        private class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => EngineLoop.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                    d(state);
                else
                {
                    using var done = new ManualResetEventSlim();
                    EngineLoop.Post(() => { try { d(state); } finally { done.Set(); } });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        internal static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly List<InvokeTimer> timers = new List<InvokeTimer>();
        private static readonly List<(Object obj, float due)> pendingDestroy = new List<(Object, float)>();
        private static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        private static readonly SynchronizationContext context = new MainThreadContext();
        private static int mainThreadId = Thread.CurrentThread.ManagedThreadId;
        private static double lastFrameTime = -1;

        public static bool IsMainThread => Thread.CurrentThread.ManagedThreadId == mainThreadId;

        /// <summary>Makes the calling thread the engine's main thread (the host's or a test's).</summary>
        public static void BindToCurrentThread()
        {
            mainThreadId = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(context);
        }

        /// <summary>Runs the action on the main thread during the next frame.</summary>
        public static void Post(Action action) => posted.Enqueue(action);

        #region Scene registry

        internal static void AddRoot(GameObject go)
        {
            lock (roots)
                if (!roots.Contains(go))
                    roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            lock (roots)
                roots.Remove(go);
        }

        internal static int RootIndex(GameObject go)
        {
            lock (roots)
                return roots.IndexOf(go);
        }

        internal static List<GameObject> Roots()
        {
            lock (roots)
                return roots.Where(r => !r.isDestroyed).ToList();
        }

        internal static IEnumerable<GameObject> AllGameObjects(bool includeInactive)
            => Roots().SelectMany(r => r.SelfAndDescendants(includeInactive));

        internal static IEnumerable<Object> AllSceneObjects(Type type, bool includeInactive)
        {
            foreach (GameObject g in AllGameObjects(includeInactive))
            {
                if (type.IsInstanceOfType(g))
                    yield return g;
                foreach (Component c in g.components.ToArray())
                    if (!c.isDestroyed && type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled))
                        yield return c;
            }
        }

        /// <summary>Destroys every object of the scene (those kept with DontDestroyOnLoad too when asked).</summary>
        public static void UnloadScene(bool includePersistent)
        {
            foreach (GameObject root in Roots())
                if (includePersistent || !root.dontDestroyOnLoad)
                    DestroyNow(root);
        }

        /// <summary>Ends a run: destroys all objects, drops coroutines, timers and posted work, resets time.</summary>
        public static void Reset()
        {
            UnloadScene(true);
            lock (routines)
                routines.Clear();
            timers.Clear();
            pendingDestroy.Clear();
            while (posted.TryDequeue(out _)) { }
            behaviours.Clear();
            Time.time = 0f;
            Time.unscaledTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            lastFrameTime = -1;
            Application.ResetRun();
        }

        /// <summary>Creates a template object (the engine's prefab): outside the scene, without life cycle.</summary>
        public static GameObject NewPrefab(string name) => new GameObject(name, true);

        #endregion

        #region Life cycle

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            lock (methodCache)
            {
                if (methodCache.TryGetValue((type, name, parameterCount), out MethodInfo cached))
                    return cached;
                MethodInfo found = null;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                             .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition);
                methodCache[(type, name, parameterCount)] = found;
                return found;
            }
        }

        private static object Call(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), message, args.Length);
            if (m == null)
                return null;
            try
            {
                return m.Invoke(mb, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, mb);
                return null;
            }
        }

        internal static bool CallMessage(MonoBehaviour mb, string methodName, object value)
        {
            MethodInfo m = FindMethod(mb.GetType(), methodName, 1) ;
            if (m != null)
            {
                try { m.Invoke(mb, new[] { value }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, mb); }
                return true;
            }
            m = FindMethod(mb.GetType(), methodName, 0);
            if (m == null)
                return false;
            try { m.Invoke(mb, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, mb); }
            return true;
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (c.go.activeInHierarchy)
                    Activate(mb);
            }
        }

        private static void Activate(MonoBehaviour mb)
        {
            if (mb.isDestroyed)
                return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.enabledCalled && !mb.isDestroyed && mb.go.activeInHierarchy)
            {
                mb.enabledCalled = true;
                Call(mb, "OnEnable");
            }
        }

        private static void Deactivate(MonoBehaviour mb)
        {
            if (mb.enabledCalled)
            {
                mb.enabledCalled = false;
                Call(mb, "OnDisable");
            }
        }

        internal static void BehaviourEnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || b.go == null || !b.go.activeInHierarchy)
                return;
            if (b.enabled)
                Activate(mb);
            else
                Deactivate(mb);
        }

        internal static void HierarchyActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive)
                return;
            // The object itself and the active ones below it, whose active state in the hierarchy changes.
            var affected = new List<GameObject>();
            foreach (GameObject g in go.SelfAndDescendants(true))
                if (g == go || g.activeSelf && affected.Contains(g.transform.parent.gameObject))
                    affected.Add(g);
            foreach (GameObject g in affected)
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (now)
                        Activate(mb);
                    else
                    {
                        Deactivate(mb);
                        StopCoroutines(mb, c => true);
                    }
                }
        }

        internal static void ApplicationQuitting()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.isDestroyed && mb.awoken)
                    Call(mb, "OnApplicationQuit");
        }

        #endregion

        #region Destroy

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add((obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
                return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                default:
                    obj.isDestroyed = true;
                    obj.OnObjectDestroyed();
                    break;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
                DestroyGameObject(child.gameObject);
            // As the engine does, the object's behaviours are all disabled before any of its
            // components goes, so OnDisable still finds the others.
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
                Deactivate(mb);
            foreach (Component c in go.components.ToArray())
                if (!(c is Transform))
                    DestroyComponent(c);
            Transform p = go.transform.parentTransform;
            if (p != null)
                p.children.Remove(go.transform);
            else
                RemoveRoot(go);
            go.transform.isDestroyed = true;
            go.isDestroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c.isDestroyed)
                return;
            if (c is MonoBehaviour mb)
            {
                Deactivate(mb);
                StopCoroutines(mb, r => true);
                CancelInvoke(mb, null);
                if (mb.awoken)
                    Call(mb, "OnDestroy");
                behaviours.Remove(mb);
            }
            c.go?.components.Remove(c);
            c.isDestroyed = true;
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var r = new Routine { Handle = new Coroutine(owner, routine, methodName) };
            r.Stack.Push(routine);
            r.SteppedFrame = Time.frameCount;
            lock (routines)
                routines.Add(r);
            Step(r);
            return r.Handle;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            lock (routines)
                foreach (Routine r in routines.ToArray())
                    if (r.Handle.Owner == owner && match(r.Handle))
                    {
                        r.Handle.Finished = true;
                        routines.Remove(r);
                    }
        }

        /// <summary>Advances one coroutine until it waits; returns true when it has ended.</summary>
        private static bool Step(Routine r)
        {
            while (true)
            {
                if (r.Handle.Finished)
                    return true;
                if (r.Ready != null)
                {
                    if (!r.Ready())
                        return false;
                    r.Ready = null;
                }
                IEnumerator top = r.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, r.Handle.Owner);
                    Finish(r);
                    return true;
                }
                if (r.Handle.Finished)
                    return true;
                if (!moved)
                {
                    r.Stack.Pop();
                    if (r.Stack.Count == 0)
                    {
                        Finish(r);
                        return true;
                    }
                    continue;
                }
                object current = top.Current;
                int frame = Time.frameCount;
                switch (current)
                {
                    // A null yield, WaitForEndOfFrame and WaitForFixedUpdate all resume in the
                    // next frame's coroutine pass here, unlike Unity, which resumes
                    // WaitForEndOfFrame at the end of the same frame and WaitForFixedUpdate after
                    // the next FixedUpdate.
                    case null:
                    case WaitForEndOfFrame _:
                    case WaitForFixedUpdate _:
                        r.Ready = () => Time.frameCount > frame;
                        return false;
                    case WaitForSeconds ws:
                        float due = Time.time + ws.seconds;
                        r.Ready = () => Time.time >= due;
                        return false;
                    case Coroutine c:
                        if (c.Finished)
                            continue;
                        r.Ready = () => c.Finished;
                        return false;
                    case AsyncOperation op:
                        if (op.isDone)
                            continue;
                        r.Ready = () => op.isDone;
                        return false;
                    case IEnumerator nested:
                        r.Stack.Push(nested);
                        continue;
                    default:
                        r.Ready = () => Time.frameCount > frame;
                        return false;
                }
            }
        }

        private static void Finish(Routine r)
        {
            r.Handle.Finished = true;
            lock (routines)
                routines.Remove(r);
        }

        private static void RunCoroutines()
        {
            Routine[] snapshot;
            lock (routines)
                snapshot = routines.ToArray();
            foreach (Routine r in snapshot)
            {
                if (r.Handle.Finished || r.SteppedFrame == Time.frameCount)
                    continue;
                r.SteppedFrame = Time.frameCount;
                Step(r);
            }
        }

        #endregion

        #region Invoke

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
            => timers.Add(new InvokeTimer { Owner = owner, Method = method, Due = Time.time + delay, Repeat = repeat });

        internal static void CancelInvoke(MonoBehaviour owner, string method)
            => timers.RemoveAll(t => t.Owner == owner && (method == null || t.Method == method));

        internal static bool IsInvoking(MonoBehaviour owner, string method)
            => timers.Any(t => t.Owner == owner && (method == null || t.Method == method));

        private static void RunTimers()
        {
            foreach (InvokeTimer t in timers.ToArray())
            {
                if (Time.time < t.Due || !timers.Contains(t))
                    continue;
                if (t.Repeat > 0f)
                    t.Due += t.Repeat;
                else
                    timers.Remove(t);
                // A method that cannot be found is skipped silently because Call returns null,
                // unlike Unity, which logs an error when an Invoke names a method it cannot call.
                if (t.Owner.isActiveAndEnabled || t.Repeat <= 0f)
                    Call(t.Owner, t.Method);
            }
        }

        #endregion

        #region Frame

        /// <summary>Runs one frame: posted work, FixedUpdate, the physics step's trigger messages, Start, Update, coroutines, timers, LateUpdate, destroys.</summary>
        public static void RunFrame()
        {
            if (SynchronizationContext.Current != context && IsMainThread)
                SynchronizationContext.SetSynchronizationContext(context);
            double now = Clock.Elapsed.TotalSeconds;
            float dt = lastFrameTime < 0 ? 0.0166f : (float)Math.Min(now - lastFrameTime, Time.maximumDeltaTime);
            lastFrameTime = now;
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;

            int count = posted.Count;
            for (int i = 0; i < count && posted.TryDequeue(out Action a); i++)
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }

            MonoBehaviour[] live = behaviours.ToArray();
            // FixedUpdate runs exactly once per frame with the frame's own delta time in this
            // stub, unlike Unity, which calls it zero or more times per frame at the fixed
            // timestep.
            foreach (MonoBehaviour mb in live)
                if (mb.started && mb.isActiveAndEnabled)
                    Call(mb, "FixedUpdate");
            Physics.TriggerStep();
            foreach (MonoBehaviour mb in live)
                if (!mb.started && mb.isActiveAndEnabled && mb.awoken)
                {
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator e && mb.isActiveAndEnabled)
                        StartCoroutine(mb, e, "Start");
                }
            foreach (MonoBehaviour mb in live)
                if (mb.started && mb.isActiveAndEnabled)
                    Call(mb, "Update");
            RunCoroutines();
            RunTimers();
            foreach (MonoBehaviour mb in live)
                if (mb.started && mb.isActiveAndEnabled)
                    Call(mb, "LateUpdate");

            foreach (var pending in pendingDestroy.ToArray())
                if (Time.time >= pending.due)
                {
                    pendingDestroy.Remove(pending);
                    DestroyNow(pending.obj);
                }
        }

        /// <summary>Runs frames until the predicate holds, Quit is called or the time is up; returns the predicate.</summary>
        public static bool RunUntil(Func<bool> done, float timeoutSeconds, int frameMilliseconds = 5)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                if (Application.QuitRequested || watch.Elapsed.TotalSeconds > timeoutSeconds)
                    return done();
                RunFrame();
                if (frameMilliseconds > 0)
                    Thread.Sleep(frameMilliseconds);
            }
            return true;
        }

        /// <summary>Runs frames for the given time.</summary>
        public static void RunFor(float seconds, int frameMilliseconds = 5) => RunUntil(() => false, seconds, frameMilliseconds);

        #endregion
    }
}
