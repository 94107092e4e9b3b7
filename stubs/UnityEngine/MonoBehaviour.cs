// Stand-in for the Unity engine: MonoBehaviour with coroutines and Invoke, and the yield
// instructions the game uses.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.stopped = true;
        }

        public void StopAllCoroutines()
        {
            Coroutines.StopWhere(c => c.owner == this);
        }

        public void Invoke(string methodName, float time)
        {
            Invokes.Add(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Invokes.Add(this, methodName, time, repeatRate);
        }

        public void CancelInvoke(string methodName)
        {
            Invokes.Cancel(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    /// <summary>A running coroutine: what it waits for, and whether it has ended.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitFor;
        internal float resumeAt;
        internal bool done, stopped;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal int readyFrame;
        public bool isDone { get { return Time.frameCount >= readyFrame; } }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        internal Object loaded;
        public Object asset { get { return loaded; } }
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            running.Add(co);
            Step(co);
            return co;
        }

        internal static void StopWhere(Predicate<Coroutine> match)
        {
            foreach (var co in running.ToArray())
                if (match(co)) co.stopped = true;
        }

        static bool OwnerGone(Coroutine co)
        {
            return co.stopped || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy;
        }

        /// <summary>Runs the coroutine up to its next yield and records what it waits for.</summary>
        static void Step(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Scene.Report(e);
                more = false;
            }
            if (!more)
            {
                co.done = true;
                running.Remove(co);
                return;
            }
            object y = co.routine.Current;
            co.waitFor = y;
            if (y is WaitForSeconds ws) co.resumeAt = Time.time + ws.seconds;
            else if (y is WaitForSecondsRealtime wr) co.resumeAt = Time.realtimeSinceStartup + wr.seconds;
            else if (y is IEnumerator nested) co.waitFor = Start(co.owner, nested);
            else if (y == null) co.resumeAt = Time.frameCount;
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object y = co.waitFor;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (y == null) return Time.frameCount > co.resumeAt;
            if (y is WaitForSeconds) return Time.time >= co.resumeAt;
            // Real time here is the host's count of 1/60 s per frame, not a clock, so a realtime
            // wait ends after a fixed number of frames whatever the time scale or actual speed;
            // Unity reads the real clock.
            if (y is WaitForSecondsRealtime) return Time.realtimeSinceStartup >= co.resumeAt;
            if (y is Coroutine nested) return nested.done || nested.stopped;
            if (y is WWW www) return www.WaitDone();
            if (y is AsyncOperation op) return op.isDone;
            // Any other yielded value counts as ready at the next Resume(false), which can be
            // later in the same frame when the coroutine was stepped during Update; Unity waits
            // until the next frame for such values.
            return true;
        }

        /// <summary>Resumes every coroutine whose wait is over, once each.</summary>
        internal static void Resume(bool endOfFrame)
        {
            foreach (var co in running.ToArray())
            {
                if (co.done) continue;
                if (OwnerGone(co))
                {
                    running.Remove(co);
                    co.done = true;
                    continue;
                }
                if (Ready(co, endOfFrame)) Step(co);
            }
        }
    }

    internal static class Invokes
    {
        class Call
        {
            public MonoBehaviour target;
            public string method;
            public float at, rate;
        }

        static readonly List<Call> calls = new List<Call>();

        internal static void Add(MonoBehaviour target, string method, float time, float rate)
        {
            calls.Add(new Call { target = target, method = method, at = Time.time + time, rate = rate });
        }

        internal static void Cancel(MonoBehaviour target, string method)
        {
            calls.RemoveAll(c => c.target == (object)target && c.method == method);
        }

        internal static void Clear()
        {
            calls.Clear();
        }

        internal static void Run()
        {
            foreach (var c in calls.ToArray())
            {
                if (c.target.destroyed)
                {
                    calls.Remove(c);
                    continue;
                }
                if (Time.time < c.at || !calls.Contains(c)) continue;
                if (c.rate < 0f) calls.Remove(c);
                else c.at += c.rate > 0f ? c.rate : Time.deltaTime;
                Scene.Send(c.target, c.method);
            }
        }
    }
}
