// Stand-in for the Unity engine (UnityEngine): coroutines, yield instructions and Invoke by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Run as a nested enumerator: it yields (waits a frame) while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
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

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, Frame, Seconds, EndOfFrame, Inner }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
        internal bool done;
        internal Wait wait;
        internal int frame;
        internal float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }
    }

    internal sealed class InvokeCall
    {
        public MonoBehaviour owner;
        public MethodInfo method;
        public float due, repeat;
    }

    /// <summary>The per-frame scheduler behind StartCoroutine and Invoke.</summary>
    internal static class Scheduler
    {
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeCall> invokes = new List<InvokeCall>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        /// <summary>Runs the coroutine up to its next yield (nested enumerators run inline).</summary>
        private static void Step(Coroutine co)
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
                    if (co.stack.Count == 0) Finish(co);
                    continue;
                }
                co.frame = Time.frameCount;
                switch (top.Current)
                {
                    case WaitForSeconds w:
                        co.wait = Coroutine.Wait.Seconds;
                        co.resumeTime = Time.time + w.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.wait = Coroutine.Wait.EndOfFrame;
                        if (EngineHost.inFrame && !EngineHost.inEndOfFrame) co.frame--;
                        return;
                    case Coroutine inner:
                        if (inner.done) continue;
                        co.wait = Coroutine.Wait.Inner;
                        inner.waiters.Add(co);
                        return;
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    default:
                        co.wait = Coroutine.Wait.Frame;
                        return;
                }
            }
        }

        private static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
            foreach (Coroutine waiter in co.waiters.ToArray())
                if (!waiter.done) Step(waiter);
        }

        /// <summary>Resumes every coroutine whose wait is over (endOfFrame: the WaitForEndOfFrame ones).</summary>
        internal static void Run(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.frame >= Time.frameCount) continue;
                bool ready = co.wait == Coroutine.Wait.EndOfFrame ? endOfFrame
                    : !endOfFrame && (co.wait == Coroutine.Wait.Frame || (co.wait == Coroutine.Wait.Seconds && Time.time >= co.resumeTime));
                if (ready) Step(co);
            }
        }

        public static void Stop(Coroutine co)
        {
            if (co == null) return;
            co.done = true;
            coroutines.Remove(co);
        }

        public static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines.Where(c => ReferenceEquals(c.owner, owner) && c.routine == routine).ToArray()) Stop(co);
        }

        public static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.Where(c => ReferenceEquals(c.owner, owner)).ToArray()) Stop(co);
        }

        public static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
        {
            MethodInfo method = Messages.Find(owner.GetType(), methodName, 0);
            if (method == null)
            {
                Debug.LogError($"Trying to Invoke method: {owner.GetType().Name}.{methodName} couldn't be called.");
                return;
            }
            invokes.Add(new InvokeCall { owner = owner, method = method, due = Time.time + time, repeat = repeatRate });
        }

        internal static void RunInvokes()
        {
            foreach (InvokeCall call in invokes.ToArray())
            {
                if (!invokes.Contains(call) || Time.time < call.due) continue;
                if (call.repeat > 0f) call.due += call.repeat;
                else invokes.Remove(call);
                Messages.Call(call.owner, call.method);
            }
        }

        internal static void Forget(MonoBehaviour owner)
        {
            StopAll(owner);
            invokes.RemoveAll(i => ReferenceEquals(i.owner, owner));
        }
    }

    /// <summary>Finds and calls Unity messages (Awake, Update, ...) by name, private ones included.</summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        public static MethodInfo Find(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            lock (cache)
            {
                if (cache.TryGetValue(key, out MethodInfo found)) return found;
                for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount);
                }
                return cache[key] = found;
            }
        }

        public static void Send(Behaviour target, string name)
        {
            MethodInfo method = Find(target.GetType(), name, 0);
            if (method != null) Call(target, method);
        }

        public static void Call(object target, MethodInfo method, params object[] args)
        {
            try { method.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }
    }
}
