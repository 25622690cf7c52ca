// Stand-in for the Unity engine: the player loop that the host drives — scenes built by
// registered builders, frames (FixedUpdate, Update, coroutines, Invoke, LateUpdate, destroys), the
// main-thread SynchronizationContext — and Time and SceneManager.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<(Object o, float t)> doomed = new List<(Object, float)>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static bool building;
        internal static string activeScene, pendingScene;
        static MainContext context;
        public static bool quitRequested { get; internal set; }

        public static void RegisterScene(string name, Action build) => builders[name] = build;
        internal static bool IsRegistered(string name) => builders.ContainsKey(name);

        // Destroys every scene object, runs the builder with nothing waking, then wakes the scene.
        public static void LoadScene(string name)
        {
            Install();
            foreach (var g in scene.Where(g => g.transform._parent is null).ToList()) Object.Kill(g);
            activeScene = name;
            building = true;
            try { builders[name](); }
            finally { building = false; }
            foreach (var g in scene.Where(g => g.transform._parent is null).ToList()) g.Refresh();
        }

        public static GameObject MakeAsset(GameObject go)
        {
            foreach (var g in go.Tree()) { g.asset = true; scene.Remove(g); }
            return go;
        }

        static IEnumerable<MonoBehaviour> Live() =>
            scene.ToList().SelectMany(g => g.comps.OfType<MonoBehaviour>().ToList()).Where(b => b.lit);
        static void Pass(string message) { foreach (var b in Live()) if (b.lit && b.started) b.Call(message); }

        public static void RunFrame(float deltaTime)
        {
            Install();
            Time.frameCount++;
            float dt = Math.Min(deltaTime, Time.maximumDeltaTime), end = Time.time + dt;
            Time.smoothDeltaTime = Time.frameCount == 1 ? dt : Time.smoothDeltaTime * 0.8f + dt * 0.2f;
            foreach (var b in Live()) if (b.lit && !b.started) { b.started = true; b.Call("Start"); }
            while (Time.fixedTime + Time.fixedDeltaTime <= end)
            {
                Time.time = Time.fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Pass("FixedUpdate");
            }
            Time.time = end;
            Time.deltaTime = dt;
            Pass("Update");
            for (int n = context.queue.Count; n > 0 && context.queue.TryDequeue(out var p); n--)
            {
                try { p.d(p.s); }
                catch (Exception e) { Debug.LogException(e); }
            }
            MonoBehaviour.RunCoroutines();
            MonoBehaviour.RunInvokes();
            Pass("LateUpdate");
            foreach (var d in doomed.ToList()) if (d.t <= Time.time) { doomed.Remove(d); Object.Kill(d.o); }
            Input.EndFrame();
            if (pendingScene != null) { var s = pendingScene; pendingScene = null; LoadScene(s); }
        }

        // The main thread is the one that drives the frames (a test may run on another thread each time).
        static void Install()
        {
            if (context == null) context = new MainContext();
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
        }

        /// <summary>
        /// Only Post is overridden, so Send runs the callback at once on whichever thread calls it,
        /// unlike Unity's main-thread context, which from another thread waits for the main thread
        /// to run it.
        /// </summary>
        sealed class MainContext : SynchronizationContext
        {
            internal readonly ConcurrentQueue<(SendOrPostCallback d, object s)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float smoothDeltaTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3;
        public static int frameCount { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scene carries only a name here, unlike Unity's, which also has buildIndex, path and
    /// isLoaded.
    /// </summary>
    public struct Scene { public string name { get; internal set; } }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = PlayerLoop.activeScene };
        // Rebuilds the registered scene at the end of the frame; an unknown name loads nothing.
        public static void LoadScene(string sceneName)
        {
            if (PlayerLoop.IsRegistered(sceneName)) PlayerLoop.pendingScene = sceneName;
            else Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
        }
    }
}
