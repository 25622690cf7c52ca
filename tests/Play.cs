// Ground of the job tests: a fresh prefs file and record per test, the host started as Program starts
// it (the host's scene builder, real-time frames, typed commands), the stand-in server on a free
// loopback port and a second client, each a child process.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using TDSTK;
using UnityEngine;

public abstract class Play : IDisposable
{
    // Every line the game logs (Debug.Log, OpenURL, Analytics...), kept for the whole test run.
    static readonly Log logged = new Log();
    static Play() => Console.SetOut(logged);

    protected Host host;
    protected Play() => prefs = temp("prefs");
    protected readonly string prefs;
    int logFrom;
    readonly List<IDisposable> children = new List<IDisposable>();

    // The game started on a fresh prefs file, in Single (no server) or OnlineIO mode, its servers at
    // 127.0.0.1:port (a port nothing listens on by default). prepare runs on the fresh prefs first.
    // A second start in the same test stops the first game.
    protected void start(GameMode mode = GameMode.Single, int port = 0, Action prepare = null)
    {
        host?.stop();
        // PlayerPrefs keeps what it read: DeleteAll empties it and writes the new file.
        Environment.SetEnvironmentVariable("PLAYERPREFS", prefs);
        PlayerPrefs.DeleteAll();
        RecordStoreUtils.getInstance().removeData();
        RecordStoreUtils.getInstance().removeUid();
        PlayerPrefs.SetInt("KEY_MOBILE_MODE", (int)mode);
        prepare?.Invoke();
        Host.setServer("127.0.0.1", port > 0 ? port : freePort());
        PlayerLoop.quitRequested = false;
        logFrom = logged.length;
        host = new Host(TextWriter.Null);
        host.start();
    }

    // What the game logged since start.
    protected string log => logged.since(logFrom);

    protected string run(string command) => host.run(command);
    protected string screen => host.run("screen");
    protected void wait(float seconds) => host.run("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));

    // Frames at the wall clock's pace until done, for at most the given game seconds; returns done().
    protected bool until(Func<bool> done, float seconds = 10)
    {
        for (float t = 0; t < seconds && !done() && !host.stopped; t += Host.FrameTime) host.frame();
        return done();
    }

    // The active scene object of that name (the first one).
    protected static GameObject find(string name) => GameObject.Find(name);

    protected static GameManager gm => GameManager.getInstance();
    protected static UnitPlayer self => gm.localPlayer;
    protected static IEnumerable<AiFakePlayer> fakes => UnityEngine.Object.FindObjectsOfType<AiFakePlayer>();

    // Frames until the start page of the scene loaded last (each load logs "Mode=") shows the
    // creator or the selector, after ping and connection.
    protected bool startPage() => until(() => log.IndexOf("ExternalCall onGameShowStartPage()", Math.Max(0, log.LastIndexOf("Mode="))) >= 0, 15)
        && until(() => find("TankCreator") != null || find("TankSelector") != null, 3);

    // A new player creates a tank of that name and plays it: true once the game plays it.
    protected bool create(string name = "Tank")
    {
        if (!startPage()) return false;
        run("type NameInput " + name);
        run("click CreateButton");
        return until(() => gm.status == GameStatus.Playing);
    }

    // The stand-in server (the built GameServer.dll) on a free loopback port, with settings given as
    // "name=value" (GAMESERVER_NAME); returns its port once it listens. Stopped with the test.
    protected int server(params string[] settings)
    {
        int port = freePort();
        string dll = null;
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null && dll == null; d = d.Parent)
            dll = new[] { "GameServer/debug/GameServer.dll", "stubs/GameServer/bin/Debug/net10.0/GameServer.dll" }
                .Select(f => Path.Combine(d.FullName, f)).FirstOrDefault(File.Exists);
        if (dll == null) throw new FileNotFoundException("GameServer.dll not built (dotnet build at the root)");
        var psi = new ProcessStartInfo("dotnet", "\"" + dll + "\"") { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = Path.GetDirectoryName(dll) };
        psi.Environment["GAMESERVER_PORT"] = port.ToString();
        foreach (var s in settings) psi.Environment["GAMESERVER_" + s.Split('=')[0].ToUpperInvariant()] = s.Substring(s.IndexOf('=') + 1);
        var p = new Child(psi);
        children.Add(p);
        for (int i = 0; i < 100 && !p.exited && !Program.listening("127.0.0.1", port); i++) System.Threading.Thread.Sleep(100);
        return port;
    }

    // A second game client: `dotnet Host.dll` with its own prefs file, its server at the port; commands
    // through its standard input (client.send), its output in client.output. Stopped with the test.
    protected Child client(int port, params string[] env)
    {
        var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true };
        psi.Environment["PLAYERPREFS"] = temp("client");
        psi.Environment["SERVER_HOST"] = "127.0.0.1";
        psi.Environment["SERVER_PORT"] = port.ToString();
        psi.Environment["START_SERVER"] = "0";
        foreach (var s in env) psi.Environment[s.Split('=')[0]] = s.Substring(s.IndexOf('=') + 1);
        var c = new Child(psi);
        children.Add(c);
        return c;
    }

    readonly List<string> temps = new List<string>();
    string temp(string what)
    {
        temps.Add(Path.Combine(Path.GetTempPath(), "job-" + what + "-" + Guid.NewGuid().ToString("N") + ".json"));
        return temps.Last();
    }

    protected static int freePort()
    {
        var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        l.Start();
        int p = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return p;
    }

    public virtual void Dispose()
    {
        host?.stop();
        foreach (var c in children) c.Dispose();
        Environment.SetEnvironmentVariable("PLAYERPREFS", null);
        foreach (var f in temps) File.Delete(f);
    }

    public sealed class Child : IDisposable
    {
        readonly Process p;
        readonly StringBuilder text = new StringBuilder();

        internal Child(ProcessStartInfo psi)
        {
            p = Process.Start(psi);
            p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (text) text.AppendLine(e.Data); };
            p.BeginOutputReadLine();
        }

        public string output { get { lock (text) return text.ToString(); } }
        public bool exited => p.HasExited;
        public void send(string command) { p.StandardInput.WriteLine(command); p.StandardInput.Flush(); }

        public void Dispose()
        {
            try { if (!p.HasExited) p.Kill(true); p.WaitForExit(2000); } catch (InvalidOperationException) { }
            p.Dispose();
        }
    }

    sealed class Log : TextWriter
    {
        readonly StringBuilder sb = new StringBuilder();
        public override Encoding Encoding => Encoding.UTF8;
        public override void Write(char value) { lock (sb) sb.Append(value); }
        public override void Write(string value) { lock (sb) sb.Append(value); }
        public int length { get { lock (sb) return sb.Length; } }
        public string since(int from) { lock (sb) return sb.ToString(from, sb.Length - from); }
    }
}
