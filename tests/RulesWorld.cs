// Ground of the rules tests: a fresh prefs file and record, the host's own scene (its servers at a
// loopback port), frames, and a loopback HTTP server that stands in for the game's servers.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public abstract class RulesBase : IDisposable
{
    readonly (string, int, int, string) old = (SceneBuilder.serverHost, SceneBuilder.serverPort,
        XGunService.getInstance().port, Environment.GetEnvironmentVariable("PLAYERPREFS"));

    static readonly string prefs = Path.Combine(Path.GetTempPath(), "rules-prefs-" + Environment.ProcessId + ".json");

    // The scene as the host builds it, woken but not started, on fresh prefs and record. quiet leaves
    // GameManager disabled, so frames run without its start-up ping and its speed-cheat check.
    protected static void load(int serverPort = 0, bool quiet = true)
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS", prefs);
        PlayerPrefs.DeleteAll();
        RecordStoreUtils.getInstance().removeData();
        RecordStoreUtils.getInstance().removeUid();
        Host.setServer("127.0.0.1", serverPort > 0 ? serverPort : freePort());
        PlayerLoop.RegisterScene(SceneBuilder.SceneName, SceneBuilder.Build);
        PlayerLoop.LoadScene(SceneBuilder.SceneName);
        if (quiet) GameManager.getInstance().enabled = false;
    }

    // Frames of dt game seconds, as fast as they run.
    protected static void frames(float seconds, float dt = 1f / 3)
    {
        for (float t = 0; t < seconds; t += dt) PlayerLoop.RunFrame(dt);
    }

    // The engine's main-thread context for the game's async calls: in a test xunit sets its own,
    // and an async call the game starts under it keeps the test from ending.
    protected static void onMain() => PlayerLoop.RunFrame(0);

    // Frames at about the wall clock's pace until done (at most wall seconds); returns done().
    protected static bool until(Func<bool> done, float wall = 10)
    {
        var sw = Stopwatch.StartNew();
        while (!done() && sw.Elapsed.TotalSeconds < wall)
        {
            PlayerLoop.RunFrame(1f / 30);
            Thread.Sleep(30);
        }
        return done();
    }

    internal static int freePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int p = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return p;
    }

    public void Dispose()
    {
        Host.setServer(old.Item1, old.Item2);
        XGunService.getInstance().port = old.Item3;
        Environment.SetEnvironmentVariable("PLAYERPREFS", old.Item4);
        File.Delete(prefs);
    }
}

// Answers each request with reply(url) as status and text, and keeps each path and query it got.
sealed class FakeHttp : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    public readonly int port = RulesBase.freePort();
    public readonly ConcurrentQueue<string> got = new ConcurrentQueue<string>();

    public FakeHttp(Func<Uri, (int, string)> reply)
    {
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                HttpListenerContext c;
                try { c = await listener.GetContextAsync(); } catch { return; }
                var (status, text) = reply(c.Request.Url);
                c.Response.StatusCode = status;
                var b = Encoding.UTF8.GetBytes(text);
                c.Response.OutputStream.Write(b, 0, b.Length);
                c.Response.Close();
                got.Enqueue(c.Request.Url.PathAndQuery);
            }
        });
    }

    public void Dispose() => listener.Abort();
}
