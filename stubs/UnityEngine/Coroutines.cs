// Part of the stand-in for the Unity engine: coroutines, yield instructions and their scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float waitUntil = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (waitUntil < 0f) waitUntil = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < waitUntil;
                if (!wait) waitUntil = -1f;
                return wait;
            }
        }

        public override void Reset() { waitUntil = -1f; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Coroutines.Wait wait;
        internal object waitTarget;
        internal int waitFrame;
        internal float waitUntil;
        internal bool done;
        internal List<Coroutine> waiters;
        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, Target }
        internal enum Phase { Normal, EndOfFrame }

        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (Object.IsNullOrDestroyed(owner) || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner == null ? "" : owner.name) + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine, methodName = methodName };
            co.stack.Push(routine);
            running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return;
            foreach (Coroutine co in running) if (ReferenceEquals(co.owner, owner) && ReferenceEquals(co.root, routine)) co.done = true;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in running) if (ReferenceEquals(co.owner, owner) && co.methodName == methodName) co.done = true;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in running) if (ReferenceEquals(co.owner, owner)) co.done = true;
        }

        internal static void Clear()
        {
            foreach (Coroutine co in running) co.done = true;
            running.Clear();
        }

        internal static int Count { get { return running.Count; } }

        internal static void Run(Phase phase)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.done) continue;
                if (Object.IsNullOrDestroyed(co.owner) || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                bool ready;
                try { ready = IsReady(co, phase); }
                catch (Exception e) { Debug.LogException(e); Finish(co); continue; }   // as Unity: a throwing wait ends its coroutine
                if (ready) Advance(co);
            }
            running.RemoveAll(c => c.done);
        }

        static bool IsReady(Coroutine co, Phase phase)
        {
            switch (co.wait)
            {
                case Wait.NextFrame: return phase == Phase.Normal && Time.frameCount > co.waitFrame;
                case Wait.Seconds: return phase == Phase.Normal && Time.frameCount > co.waitFrame && Time.time >= co.waitUntil;
                case Wait.EndOfFrame: return phase == Phase.EndOfFrame && Time.frameCount >= co.waitFrame;
                default: return phase == Phase.Normal && TargetDone(co.waitTarget);
            }
        }

        static bool TargetDone(object target)
        {
            if (target is Coroutine c) return c.done;
            if (target is AsyncOperation op) return op.isDone;
            if (target is CustomYieldInstruction cy) return !cy.keepWaiting;
            return true;
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            if (co.waiters == null) return;
            List<Coroutine> waiting = co.waiters;
            co.waiters = null;
            foreach (Coroutine w in waiting)
            {
                if (w.done || w.wait != Wait.Target || w.waitTarget != co) continue;
                if (Object.IsNullOrDestroyed(w.owner) || !w.owner.gameObject.activeInHierarchy) { w.done = true; continue; }
                Advance(w);
            }
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object yielded = top.Current;
                // WaitForFixedUpdate is handled like null and resumes on the next frame; Unity
                // resumes it after the next physics step, which may come more or less often than
                // once per frame.
                if (yielded == null || yielded is WaitForFixedUpdate)
                {
                    co.wait = Wait.NextFrame;
                    co.waitFrame = Time.frameCount;
                    return;
                }
                if (yielded is WaitForSeconds ws)
                {
                    co.wait = Wait.Seconds;
                    co.waitFrame = Time.frameCount;
                    co.waitUntil = Time.time + ws.m_Seconds;
                    return;
                }
                if (yielded is WaitForEndOfFrame)
                {
                    co.wait = Wait.EndOfFrame;
                    co.waitFrame = Engine.InEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                    return;
                }
                if (yielded is Coroutine || yielded is AsyncOperation || yielded is CustomYieldInstruction)
                {
                    if (TargetDone(yielded)) continue;
                    co.wait = Wait.Target;
                    co.waitTarget = yielded;
                    if (yielded is Coroutine target) (target.waiters ?? (target.waiters = new List<Coroutine>())).Add(co);
                    return;
                }
                if (yielded is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = Wait.NextFrame;
                co.waitFrame = Time.frameCount;
                return;
            }
        }
    }
}
