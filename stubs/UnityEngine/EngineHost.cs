// Plain stand-in for the Unity engine, written from what the game calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// The player loop. The host calls Step once per frame. A frame runs, in order: fixed steps (FixedUpdate, then
    /// WaitForFixedUpdate coroutines), Start and Update, yield-null coroutines, Invoke timers, WaitForSecondsRealtime
    /// coroutines, posted async continuations, WaitForEndOfFrame coroutines, and the Destroys that are due.
    /// </summary>
    public static class EngineHost
    {
        private static readonly LoopSynchronizationContext _context = new LoopSynchronizationContext();
        private static readonly Dictionary<Type, List<Component>> _componentsByType = new Dictionary<Type, List<Component>>();
        private static readonly Dictionary<Type, List<List<Component>>> _matchingLists = new Dictionary<Type, List<List<Component>>>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<InvokeTimer> _invokes = new List<InvokeTimer>();
        private static readonly List<(Object Target, double Due)> _destroys = new List<(Object, double)>();
        private static bool _dirty;

        internal static readonly List<MonoBehaviour> PendingStart = new List<MonoBehaviour>();
        internal static long FrameCount;

        /// <summary>Runs one frame of deltaTime seconds (unscaled).</summary>
        public static void Step(float deltaTime)
        {
            Run(() => Frame(deltaTime));
        }

        private static void Frame(float deltaTime)
        {
            FrameCount++;
            Input.BeginFrame();
            Time.Advance(deltaTime);
            RunPendingStarts();
            while (Time.BeginFixedStep())
            {
                try
                {
                    foreach (MonoBehaviour behaviour in _behaviours.ToArray())
                    {
                        RunMessage(behaviour, behaviour.Message.FixedUpdate);
                    }
                    Coroutine.ResumeAll(Coroutine.WaitKind.FixedUpdate);
                }
                finally
                {
                    Time.InFixedStep = false;
                }
            }
            RunPendingStarts();
            // Only FixedUpdate and Update are sent in this stub's frame, unlike Unity, which also
            // calls LateUpdate on each enabled script after Update and the yield-null coroutines.
            foreach (MonoBehaviour behaviour in _behaviours.ToArray())
            {
                RunMessage(behaviour, behaviour.Message.Update);
            }
            Coroutine.ResumeAll(Coroutine.WaitKind.NextFrame);
            RunInvokes();
            Coroutine.ResumeAll(Coroutine.WaitKind.Realtime);
            _context.RunPending();
            Coroutine.ResumeAll(Coroutine.WaitKind.EndOfFrame);
            RunDestroys();
            Input.EndFrame();
        }

        /// <summary>Runs host input (a click) inside the loop, so that what it awaits goes on in the loop.</summary>
        public static void Run(Action action)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(_context);
            _context.LoopThread = Environment.CurrentManagedThreadId;
            try
            {
                action();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>Unloads the scene, as loading another scene does: every GameObject goes, with its timers and continuations.</summary>
        public static void UnloadScene()
        {
            // Every GameObject in the registry is destroyed here, unlike Unity's scene loading,
            // which keeps objects marked with DontDestroyOnLoad.
            foreach (List<Component> list in _componentsByType.Values)
            {
                foreach (Component component in list.ToArray())
                {
                    if (!component._destroyed && component.gameObject is not null)
                    {
                        component.gameObject.DestroyNow();
                    }
                }
            }
            _invokes.Clear();
            _destroys.Clear();
            PendingStart.Clear();
            _context.Clear();
            _dirty = true;
            RunDestroys();
        }

        internal static void Register(Component component)
        {
            Type type = component.GetType();
            if (!_componentsByType.TryGetValue(type, out List<Component> list))
            {
                list = new List<Component>();
                _componentsByType[type] = list;
                _matchingLists.Clear();
            }
            list.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                _behaviours.Add(behaviour);
            }
        }

        /// <summary>The registry lists of every component type assignable to the given type.</summary>
        internal static List<List<Component>> ComponentListsFor(Type type)
        {
            if (!_matchingLists.TryGetValue(type, out List<List<Component>> lists))
            {
                lists = new List<List<Component>>();
                foreach (KeyValuePair<Type, List<Component>> pair in _componentsByType)
                {
                    if (type.IsAssignableFrom(pair.Key))
                    {
                        lists.Add(pair.Value);
                    }
                }
                _matchingLists[type] = lists;
            }
            return lists;
        }

        /// <summary>Something was destroyed: the registry drops destroyed entries at the end of the frame.</summary>
        internal static void MarkDirty()
        {
            _dirty = true;
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            _destroys.Add((target, Time.Now + Math.Max(delay, 0f)));
        }

        internal static void AddInvoke(MonoBehaviour owner, string name, MethodInfo method, float time, float repeatRate)
        {
            _invokes.Add(new InvokeTimer { Owner = owner, Name = name, Method = method, Due = Time.Now + time, Rate = repeatRate });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string name)
        {
            foreach (InvokeTimer timer in _invokes)
            {
                if (ReferenceEquals(timer.Owner, owner) && (name == null || timer.Name == name))
                {
                    timer.Done = true;
                }
            }
        }

        private static void RunMessage(MonoBehaviour behaviour, MethodInfo method)
        {
            if (!behaviour.IsRunning)
            {
                return;
            }
            behaviour.EnsureStarted();
            if (method != null && behaviour.IsRunning)
            {
                behaviour.Send(method);
            }
        }

        private static void RunPendingStarts()
        {
            MonoBehaviour[] pending = PendingStart.ToArray();
            PendingStart.Clear();
            foreach (MonoBehaviour behaviour in pending)
            {
                // One that is not running now is queued again by its next OnEnable.
                behaviour.StartQueued = false;
                if (behaviour.IsRunning)
                {
                    behaviour.EnsureStarted();
                }
            }
        }

        /// <summary>Invoke timers run on scaled time; a call is skipped while the owner's GameObject is inactive.</summary>
        private static void RunInvokes()
        {
            foreach (InvokeTimer timer in _invokes.ToArray())
            {
                if (timer.Done || timer.Due > Time.Now)
                {
                    continue;
                }
                if (timer.Owner._destroyed)
                {
                    timer.Done = true;
                    continue;
                }
                if (timer.Rate > 0f)
                {
                    timer.Due += timer.Rate;
                }
                else
                {
                    timer.Done = true;
                }
                if (timer.Owner.gameObject.activeInHierarchy)
                {
                    timer.Owner.Send(timer.Method);
                }
            }
            _invokes.RemoveAll(timer => timer.Done);
        }

        private static void RunDestroys()
        {
            while (true)
            {
                var due = new List<Object>();
                _destroys.RemoveAll(entry =>
                {
                    if (entry.Due > Time.Now)
                    {
                        return false;
                    }
                    due.Add(entry.Target);
                    return true;
                });
                if (due.Count == 0)
                {
                    break;
                }
                foreach (Object target in due)
                {
                    target.DestroyNow();
                }
            }
            if (_dirty)
            {
                _dirty = false;
                _behaviours.RemoveAll(behaviour => behaviour._destroyed);
                foreach (List<Component> list in _componentsByType.Values)
                {
                    list.RemoveAll(component => component._destroyed);
                }
            }
        }

        private sealed class InvokeTimer
        {
            internal MonoBehaviour Owner;
            internal string Name;
            internal MethodInfo Method;
            internal double Due;
            internal float Rate;
            internal bool Done;
        }

        /// <summary>
        /// Unity's main-thread context: await continuations posted here run inside the loop, never on a pool thread.
        /// </summary>
        private sealed class LoopSynchronizationContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback Callback, object State)> _queue =
                new ConcurrentQueue<(SendOrPostCallback, object)>();

            internal int LoopThread;

            public override void Post(SendOrPostCallback d, object state)
            {
                _queue.Enqueue((d, state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Environment.CurrentManagedThreadId == LoopThread)
                {
                    d(state);
                    return;
                }
                using var done = new ManualResetEventSlim();
                Post(s =>
                {
                    try
                    {
                        d(s);
                    }
                    finally
                    {
                        done.Set();
                    }
                }, state);
                done.Wait();
            }

            public override SynchronizationContext CreateCopy() => this;

            internal void Clear()
            {
                _queue.Clear();
            }

            /// <summary>Runs what was posted before this call; what these post runs in the next frame.</summary>
            internal void RunPending()
            {
                for (int count = _queue.Count; count > 0 && _queue.TryDequeue(out var item); count--)
                {
                    try
                    {
                        item.Callback(item.State);
                    }
                    catch (Exception exception)
                    {
                        Debug.LogException(exception);
                    }
                }
            }
        }
    }
}
