// Stand-in for the Unity engine: MonoBehaviour — lifecycle messages found by name,
// coroutines (yield null, WaitForSeconds, nested enumerators and coroutines) and Invoke.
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

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int frame = -1;
        float until;
        Coroutine wait;

        internal void Step()
        {
            frame = Time.frameCount;
            while (!done)
            {
                if (Time.time < until || wait != null && !wait.done) return;
                wait = null;
                var e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception x) { Debug.LogException(x); done = true; return; }
                if (!more) { stack.Pop(); done = stack.Count == 0; continue; }
                switch (e.Current)
                {
                    case IEnumerator n: stack.Push(n); continue;
                    case Coroutine c: wait = c; continue;
                    case WaitForSeconds w: until = Time.time + w.seconds; return;
                    default: return;
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, lit, started;
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Inv> invokes = new List<Inv>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        class Inv { public MonoBehaviour o; public string m; public float t, r; public bool dead; }

        // The object's own method of that name, any visibility, declared in a script class.
        internal static MethodInfo Find(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out var r)) return r;
            for (var t = type; r == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                r = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argc);
            return methods[(type, name, argc)] = r;
        }
        internal void Run(MethodInfo m, object[] args)
        {
            try { m.Invoke(this, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
        internal void Call(string name)
        {
            var m = Find(GetType(), name, 0);
            if (m != null) Run(m, null);
        }

        // Awake once when first live in the scene, then OnEnable/OnDisable as enabled and active change.
        internal void Sync()
        {
            bool live() => !destroyed && !go.asset && !PlayerLoop.building && go.activeInHierarchy;
            if (!awoken && live()) { awoken = true; Call("Awake"); }
            bool want = live() && en && awoken;
            if (want && !lit) { lit = true; Call("OnEnable"); }
            else if (!want) Off();
        }
        internal void Off()
        {
            if (lit) { lit = false; Call("OnDisable"); }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // The stub starts the coroutine even when the game object is inactive; Unity refuses
            // and logs an error that the coroutine couldn't be started because the game object is
            // inactive.
            var c = new Coroutine { owner = this, root = routine };
            c.stack.Push(routine);
            routines.Add(c);
            c.Step();
            return c;
        }
        /// <summary>
        /// This stops matching coroutines of every behaviour in the routines list, not only this
        /// one, unlike Unity, whose StopCoroutine acts only on coroutines this behaviour started.
        /// </summary>
        public void StopCoroutine(IEnumerator routine) { foreach (var c in routines) if (c.root == routine) c.done = true; }
        public void StopAllCoroutines() { foreach (var c in routines) if (c.owner == this) c.done = true; }
        internal static void RunCoroutines()
        {
            foreach (var c in routines.ToList())
                if (!c.done)
                {
                    if (c.owner == null || !c.owner.go.activeInHierarchy) c.done = true;
                    else if (c.frame != Time.frameCount) c.Step();
                }
            routines.RemoveAll(c => c.done);
        }

        public void Invoke(string methodName, float time) => invokes.Add(new Inv { o = this, m = methodName, t = Time.time + time });
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            invokes.Add(new Inv { o = this, m = methodName, t = Time.time + time, r = repeatRate });
        public void CancelInvoke() { foreach (var i in invokes) if (i.o == this) i.dead = true; }
        public void CancelInvoke(string methodName) { foreach (var i in invokes) if (i.o == this && i.m == methodName) i.dead = true; }
        internal static void RunInvokes()
        {
            foreach (var i in invokes.ToList())
            {
                if (i.dead || i.t > Time.time) continue;
                if (i.o == null) { i.dead = true; continue; }
                if (i.r > 0) i.t += i.r; else i.dead = true;
                // Call quietly does nothing when no method of that name exists, whereas Unity logs
                // an error that the invoked method couldn't be called.
                i.o.Call(i.m);
            }
            invokes.RemoveAll(i => i.dead);
        }
    }
}
