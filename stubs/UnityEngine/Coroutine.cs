// Stand-in for the engine's coroutine types (YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame) and their scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, Other, Operation }

        internal MonoBehaviour _owner;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _done;
        internal Wait _wait;
        internal int _resumeFrame;
        internal float _resumeTime;
        internal Coroutine _other;
        internal AsyncOperation _operation;

        internal Coroutine() { }

        internal bool Ready(bool endOfFramePhase)
        {
            switch (_wait)
            {
                case Wait.EndOfFrame: return endOfFramePhase;
                case Wait.NextFrame: return !endOfFramePhase && Time.frameCount >= _resumeFrame;
                case Wait.Seconds: return !endOfFramePhase && Time.frameCount >= _resumeFrame && Time.time >= _resumeTime;
                case Wait.Other: return !endOfFramePhase && (_other == null || _other._done);
                case Wait.Operation: return !endOfFramePhase && (_operation == null || _operation.isDone);
            }
            return false;
        }

        /// <summary>Runs the coroutine up to its next yield.</summary>
        internal void Step()
        {
            while (!_done)
            {
                if (_stack.Count == 0) { _done = true; return; }
                IEnumerator top = _stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    _done = true;
                    Debug.LogException(e, _owner);
                    // With EngineLoop.RethrowExceptions set, this stub rethrows into the caller;
                    // Unity only logs the exception and ends the coroutine.
                    if (EngineLoop.RethrowExceptions) throw;
                    return;
                }
                if (_done) return;
                if (!moved) { _stack.Pop(); continue; }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null) { _stack.Push(nested); continue; }
                _resumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds ws) { _wait = Wait.Seconds; _resumeTime = Time.time + ws._seconds; }
                else if (y is WaitForEndOfFrame) _wait = Wait.EndOfFrame;
                else if (y is Coroutine co) { _wait = Wait.Other; _other = co; }
                else if (y is AsyncOperation op) { _wait = Wait.Operation; _operation = op; }
                else _wait = Wait.NextFrame;
                return;
            }
        }
    }

    internal static class Scheduler
    {
        private static readonly List<Coroutine> s_running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner._destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { _owner = owner };
            c._stack.Push(routine);
            c.Step();
            if (!c._done) s_running.Add(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_running)
                if (c._owner == (object)owner && !c._done && match(c)) c._done = true;
        }

        /// <summary>Resumes every coroutine whose wait is over (after Update, or at the end of the frame).</summary>
        internal static void RunCoroutines(bool endOfFrame)
        {
            for (int pass = 0; pass < 8; pass++)
            {
                bool progressed = false;
                foreach (Coroutine c in s_running.ToArray())
                {
                    if (c._done) continue;
                    if (c._owner._destroyed) { c._done = true; continue; }
                    if (!c.Ready(endOfFrame)) continue;
                    if (pass > 0 && c._wait != Coroutine.Wait.Other) continue;
                    c.Step();
                    progressed = true;
                }
                s_running.RemoveAll(c => c._done);
                if (!progressed) break;
            }
        }

        internal static void Reset()
        {
            s_running.Clear();
        }
    }
}
