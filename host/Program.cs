// The start: settings from the environment, the stand-in server on loopback when none listens on
// its port, then the game with typed commands one a line from standard input (end of input stops).
//   SERVER_HOST, SERVER_PORT  the server of every URestApi in the scene and of the account service
//                             (default 127.0.0.1 and 8787)
//   START_SERVER=0            never start stubs/GameServer (e.g. to play with no server)
//   PLAYERPREFS, LANGUAGE     read by the engine: the prefs file and the device language
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

static class Program
{
    static int Main()
    {
        var host = Environment.GetEnvironmentVariable("SERVER_HOST") ?? "127.0.0.1";
        var port = int.Parse(Environment.GetEnvironmentVariable("SERVER_PORT") ?? "8787");
        Host.setServer(host, port);
        Process server = null;
        if (Environment.GetEnvironmentVariable("START_SERVER") != "0" && (host == "127.0.0.1" || host == "localhost") && !listening(host, port))
            server = startServer(port);
        try
        {
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string l;
                while ((l = Console.ReadLine()) != null) lines.Add(l);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();
            var h = new Host(Console.Out);
            h.start();
            while (!h.stopped)
            {
                if (lines.TryTake(out var line))
                {
                    Console.WriteLine("> " + line);
                    h.run(line);
                }
                else if (lines.IsCompleted) break;
                else h.frame();
            }
            h.stop();
        }
        finally
        {
            server?.Kill(true);
        }
        return 0;
    }

    internal static bool listening(string host, int port)
    {
        try
        {
            using (var c = new TcpClient()) return c.ConnectAsync(host, port).Wait(500) && c.Connected;
        }
        catch (Exception)
        {
            return false;
        }
    }

    // `dotnet run --project stubs/GameServer -- --port N`, found above the working folder or the
    // program; waits until it listens.
    static Process startServer(int port)
    {
        string proj = null;
        foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            for (var d = new DirectoryInfo(start); d != null && proj == null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "stubs/GameServer/GameServer.csproj"))) proj = Path.Combine(d.FullName, "stubs/GameServer");
        if (proj == null)
        {
            Console.WriteLine("stubs/GameServer not found; playing without a server");
            return null;
        }
        Console.WriteLine("starting stubs/GameServer on 127.0.0.1:" + port);
        var p = Process.Start(new ProcessStartInfo("dotnet", "run --project \"" + proj + "\" -- --port " + port) { UseShellExecute = false });
        for (int i = 0; i < 240 && !p.HasExited && !listening("127.0.0.1", port); i++) Thread.Sleep(500);
        return p;
    }
}
