// Stand-in for the game's room server: the room list answered to the ping, and the WebSocket relay
// at /rfws that RFNEet (stubs/RFNEet) talks to. Messages are JSON objects with "t" (their kind).
// "join" {room} puts the socket in a room and answers "joined" {me, time, players}: its player id,
// the server clock in seconds and the players already there, longest first. Every other message
// gets "from" (the sender's id) and goes to the player named in "to", or else to every other player
// of the room. When a socket closes, the others get "left" {from, heir}: heir is the player longest
// in the room, who takes over the shared objects.
using System.Diagnostics;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;

public static class Relay
{
    class Player
    {
        public string id;
        public WebSocket ws;
        public SemaphoreSlim gate = new SemaphoreSlim(1, 1);
    }

    class Room
    {
        public int max = 20;
        public List<Player> players = new List<Player>();
    }

    static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
    static readonly Stopwatch clock = Stopwatch.StartNew();
    static int lastId;

    public static void Map(WebApplication app, string roomSetting)
    {
        foreach (var r in roomSetting.Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            var p = r.Split(':');
            rooms[p[0].Trim()] = new Room { max = p.Length > 1 ? int.Parse(p[1]) : 20 };
        }
        app.MapPost("/api/v1/rf/ping/TankIO", (string timestamp) =>
        {
            lock (rooms)
            {
                var list = rooms.Select(r => new { roomId = r.Key, currentCount = r.Value.players.Count, maxPlayerCount = r.Value.max, gameUid = "TankIO" }).ToList();
                return Results.Json(new { timestamp, list });
            }
        });
        app.Map("/rfws", serve);
    }

    static async Task serve(HttpContext ctx)
    {
        if (!ctx.WebSockets.IsWebSocketRequest)
        {
            ctx.Response.StatusCode = 400;
            return;
        }
        using var ws = await ctx.WebSockets.AcceptWebSocketAsync();
        var me = new Player { id = "p" + Interlocked.Increment(ref lastId), ws = ws };
        Room room = null;
        try
        {
            string text;
            while ((text = await receive(ws)) != null)
            {
                var m = JsonNode.Parse(text).AsObject();
                if ((string)m["t"] == "join")
                {
                    string[] others;
                    lock (rooms)
                    {
                        var id = (string)m["room"];
                        if (!rooms.TryGetValue(id, out room)) rooms[id] = room = new Room();
                        others = room.players.Select(p => p.id).ToArray();
                        room.players.Add(me);
                    }
                    var players = new JsonArray(others.Select(o => (JsonNode)o).ToArray());
                    await send(me, new JsonObject { ["t"] = "joined", ["me"] = me.id, ["time"] = clock.Elapsed.TotalSeconds, ["players"] = players });
                }
                else if (room != null)
                {
                    m["from"] = me.id;
                    var to = (string)m["to"];
                    foreach (var p in peers(room, me))
                    {
                        if (to == null || p.id == to) await send(p, m);
                    }
                }
            }
            await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "", default);
        }
        catch (Exception)
        {
        }
        finally
        {
            if (room != null)
            {
                lock (rooms) room.players.Remove(me);
                var rest = peers(room, me);
                var left = new JsonObject { ["t"] = "left", ["from"] = me.id, ["heir"] = rest.FirstOrDefault()?.id };
                foreach (var p in rest) await send(p, left);
            }
        }
    }

    static List<Player> peers(Room room, Player me)
    {
        lock (rooms) return room.players.Where(p => p != me).ToList();
    }

    static async Task<string> receive(WebSocket ws)
    {
        var buf = new byte[1 << 16];
        var text = new MemoryStream();
        while (true)
        {
            var r = await ws.ReceiveAsync(new ArraySegment<byte>(buf), default);
            if (r.MessageType == WebSocketMessageType.Close) return null;
            text.Write(buf, 0, r.Count);
            if (r.EndOfMessage) return Encoding.UTF8.GetString(text.ToArray());
        }
    }

    // One send at a time on a socket; a peer that is gone is skipped.
    static async Task send(Player p, JsonObject m)
    {
        var b = Encoding.UTF8.GetBytes(m.ToJsonString());
        await p.gate.WaitAsync();
        try
        {
            await p.ws.SendAsync(new ArraySegment<byte>(b), WebSocketMessageType.Text, true, default);
        }
        catch (Exception)
        {
        }
        finally
        {
            p.gate.Release();
        }
    }
}
