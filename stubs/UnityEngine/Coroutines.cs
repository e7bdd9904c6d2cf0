// Plain stand-in for the Unity engine, written from what the game calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>Resumes the coroutine after the next fixed step.</summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>Resumes the coroutine at the end of the frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>Resumes the coroutine after the given seconds of unscaled time.</summary>
    public class WaitForSecondsRealtime
    {
        /// <summary>
        /// This stub's WaitForSecondsRealtime is a plain class that only Coroutine.Advance
        /// recognizes, unlike Unity's, which derives from CustomYieldInstruction and so is itself
        /// an IEnumerator.
        /// </summary>
        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }
    }

    /// <summary>
    /// A running IEnumerator owned by a MonoBehaviour. It waits on null (next frame), WaitForFixedUpdate,
    /// WaitForEndOfFrame, WaitForSecondsRealtime, a nested IEnumerator or another Coroutine.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal enum WaitKind
        {
            None,
            NextFrame,
            FixedUpdate,
            EndOfFrame,
            Realtime,
            Coroutine
        }

        private static readonly List<Coroutine> _running = new List<Coroutine>();
        private static readonly long[] _phases = new long[6];

        private readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private readonly List<Coroutine> _waiters = new List<Coroutine>();
        private WaitKind _wait;
        private long _stamp;
        private double _until;
        private bool _done;

        private Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            owner.Coroutines.Add(coroutine);
            _running.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        /// <summary>Resumes every coroutine that waits on this kind of point and has reached it.</summary>
        internal static void ResumeAll(WaitKind kind)
        {
            _phases[(int)kind]++;
            _running.RemoveAll(c => c._done);
            foreach (Coroutine coroutine in _running.ToArray())
            {
                if (!coroutine._done && coroutine._wait == kind && coroutine.IsReady())
                {
                    coroutine.Advance();
                }
            }
        }

        internal void Stop()
        {
            if (_done)
            {
                return;
            }
            End();
            foreach (Coroutine waiter in _waiters)
            {
                if (!waiter._done && waiter._wait == WaitKind.Coroutine)
                {
                    waiter.WaitNextFrame();
                }
            }
        }

        private bool IsReady()
        {
            switch (_wait)
            {
                case WaitKind.NextFrame:
                    return EngineHost.FrameCount >= _stamp;
                case WaitKind.Realtime:
                    return EngineHost.FrameCount >= _stamp && Time.UnscaledNow >= _until;
                case WaitKind.FixedUpdate:
                case WaitKind.EndOfFrame:
                    return _stamp < _phases[(int)_wait];
                default:
                    return false;
            }
        }

        private void Advance()
        {
            _wait = WaitKind.None;
            while (!_done)
            {
                if (_owner._destroyed || !_owner.gameObject.activeInHierarchy)
                {
                    Stop();
                    return;
                }
                IEnumerator top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    Stop();
                    return;
                }
                if (_done)
                {
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    if (_stack.Count == 0)
                    {
                        Finish();
                        return;
                    }
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        _stack.Push(nested);
                        continue;
                    case WaitForFixedUpdate _:
                        WaitPhase(WaitKind.FixedUpdate);
                        return;
                    case WaitForEndOfFrame _:
                        WaitPhase(WaitKind.EndOfFrame);
                        return;
                    case WaitForSecondsRealtime realtime:
                        _wait = WaitKind.Realtime;
                        _stamp = EngineHost.FrameCount + 1;
                        _until = Time.UnscaledNow + realtime.waitTime;
                        return;
                    case Coroutine other when !other._done:
                        _wait = WaitKind.Coroutine;
                        other._waiters.Add(this);
                        return;
                    default:
                        WaitNextFrame();
                        return;
                }
            }
        }

        private void WaitNextFrame()
        {
            _wait = WaitKind.NextFrame;
            _stamp = EngineHost.FrameCount + 1;
        }

        private void WaitPhase(WaitKind kind)
        {
            _wait = kind;
            _stamp = _phases[(int)kind];
        }

        private void Finish()
        {
            End();
            foreach (Coroutine waiter in _waiters)
            {
                if (!waiter._done && waiter._wait == WaitKind.Coroutine)
                {
                    waiter.Advance();
                }
            }
        }

        private void End()
        {
            _done = true;
            _wait = WaitKind.None;
            _stack.Clear();
            _owner.Coroutines.Remove(this);
        }
    }
}
