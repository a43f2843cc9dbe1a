// Coroutines and Invoke as Unity runs them: a coroutine runs to its first yield at once, then resumes in the
// frame's coroutine step when what it waits on is done (null, WaitForSeconds, WaitForEndOfFrame, WaitUntil,
// WWW, another coroutine, a nested enumerator); it stops when its object is deactivated or destroyed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace StandIn
{
    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName = null)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                UnityEngine.Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, methodName);
            running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in running.Where(c => c.owner == (object)owner && which(c)).ToList()) { c.done = true; running.Remove(c); }
        }

        internal static void Clear() => running.Clear();

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { UnityEngine.Debug.LogException(e); Finish(c); return; }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.yieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                if (y is WaitForSecondsRealtime r) c.resumeAt = Time.realtimeSinceStartup + r.waitTime;
                return;
            }
        }

        static void Finish(Coroutine c) { c.done = true; running.Remove(c); }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            object w = c.wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is CustomYieldInstruction y) return !y.keepWaiting;
            if (w is Coroutine other) return other.done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is WaitForSeconds) return Time.time >= c.resumeAt - 1e-5f;
            if (w is WaitForSecondsRealtime) return Time.realtimeSinceStartup >= c.resumeAt - 1e-5f;
            // WaitForFixedUpdate and any other yielded value land here: with no physics step, the
            // coroutine resumes in the next frame's step after Update, while Unity resumes
            // WaitForFixedUpdate after FixedUpdate.
            return Time.frameCount > c.yieldFrame;
        }

        internal static void Run(bool endOfFrame)
        {
            foreach (Coroutine c in running.ToList())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                if (Ready(c, endOfFrame)) Step(c);
            }
        }
    }

    internal static class Invokes
    {
        class Entry { public MonoBehaviour owner; public string name; public float due, rate; }
        static readonly List<Entry> entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string name, float time, float rate) =>
            entries.Add(new Entry { owner = owner, name = name, due = Time.time + time, rate = rate });
        internal static void Cancel(MonoBehaviour owner, string name) => entries.RemoveAll(e => e.owner == (object)owner && (name == null || e.name == name));
        internal static bool IsInvoking(MonoBehaviour owner, string name) => entries.Any(e => e.owner == (object)owner && (name == null || e.name == name));
        internal static void Clear() => entries.Clear();

        internal static void Run()
        {
            foreach (Entry e in entries.Where(e => e.due <= Time.time + 1e-5f).OrderBy(e => e.due).ToList())
            {
                if (!entries.Contains(e)) continue;
                if (e.owner.destroyed) { entries.Remove(e); continue; }
                if (!e.owner.gameObject.activeInHierarchy) continue;
                if (e.rate > 0) e.due += e.rate; else entries.Remove(e);
                Messages.Call(e.owner, e.name, null);
            }
        }
    }
}

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly string methodName;
        internal bool done;
        internal object wait;
        internal int yieldFrame;
        internal float resumeAt;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner; this.methodName = methodName; stack.Push(routine);
        }
        internal bool Holds(IEnumerator routine) => stack.Contains(routine);
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        readonly float until;
        public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until - 1e-5f;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; } = true;
        /// <summary>
        /// Only 0 or 1 in this stub, unlike Unity, where progress climbs through the values in
        /// between while loading.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        /// <summary>
        /// This value is only stored: setting it false does not hold the operation back, whereas in
        /// Unity the load stops short of done until it is set true again.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
    }
}
