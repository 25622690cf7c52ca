// Stand-in for RFNEet, a room-sync library: the room connection. Local mode has no socket; online
// mode talks JSON over a WebSocket to the room relay (stubs/GameServer, /rfws). Every message
// carries "t" (its kind); the relay adds "from" (the sender's player id) and passes it to the
// player named in "to", or else to every other player in the room. Socket code resumes on the
// main thread through the engine's SynchronizationContext, so game callbacks run there.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace RFNEet
{
    public interface SyncHandler
    {
        AllSyncData getCurrentInfoFunc(LocalPlayerRepo localRepo, bool hasCommData);
        void onSelfInRoom(LocalPlayerRepo lpr, Action inRoomMark);
        void onAllRemotePlayerReadyed(LocalPlayerRepo localRepo);
        void onRemoteFirstSync(RemotePlayerRepo rpr, AllSyncData msg);
        RemoteObject onNewRemoteObjectCreated(RemotePlayerRepo rpr, RemoteData rd);
        LocalObject handoverToMe(RemoteObject ro);
        bool handoverToOther(RemoteObject ro);
        void onConnectedClose(string msg);
    }

    public class SyncCenter : MonoBehaviour
    {
        public LocalPlayerRepo localRepo { get; private set; }
        public string meId { get; private set; }
        CommRemoteRepo commRepo;
        readonly Dictionary<string, RemotePlayerRepo> remoteRepos = new Dictionary<string, RemotePlayerRepo>();
        string wsUrl, roomId;
        SyncHandler handler;
        bool local, closing;
        Action<ErrorBundle> errorCb = e => { };
        Action<LocalPlayerRepo> connectCb;
        HashSet<string> waiting;
        ClientWebSocket ws;
        Task sending = Task.CompletedTask;
        float clockBase;
        readonly System.Diagnostics.Stopwatch clock = new System.Diagnostics.Stopwatch();
        int count;

        void Awake()
        {
            localRepo = new LocalPlayerRepo(this);
            commRepo = new CommRemoteRepo(this);
        }

        void OnDestroy()
        {
            close();
        }

        public void setErrorCb(Action<ErrorBundle> cb)
        {
            errorCb = cb;
        }

        public void init(string wsUrl, string roomId, SyncHandler handler, bool local)
        {
            this.wsUrl = wsUrl;
            this.roomId = roomId;
            this.handler = handler;
            this.local = local;
        }

        public Dictionary<string, RemotePlayerRepo> getRemoteRepos()
        {
            return remoteRepos;
        }

        public CommRemoteRepo getCommRemoteRepo()
        {
            return commRepo;
        }

        // Seconds on the server's clock, the same on every client of the room.
        public float getCurrentServerTime()
        {
            return clockBase + (float)clock.Elapsed.TotalSeconds;
        }

        public SyncObject findSyncObject(string pid, string oid)
        {
            return mapOf(pid)?[oid] as SyncObject;
        }

        public void connect(Action<LocalPlayerRepo> cb)
        {
            connectCb = cb;
            if (local)
            {
                joined(Guid.NewGuid().ToString("N").Substring(0, 8), 0, new string[0]);
            }
            else
            {
                open();
            }
        }

        async void open()
        {
            try
            {
                ws = new ClientWebSocket();
                await ws.ConnectAsync(new Uri(wsUrl), default);
            }
            catch (Exception e)
            {
                fail(e);
                return;
            }
            receive();
            send(new JObject { ["t"] = "join", ["room"] = roomId });
        }

        // Waits for what is still being sent, then closes; no callback follows.
        public async void close()
        {
            if (closing) return;
            closing = true;
            Debug.Log("sync closed: " + (local ? "local room " : wsUrl + " ") + roomId);
            if (ws == null) return;
            await sending;
            try
            {
                await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", default);
            }
            catch (Exception)
            {
            }
        }

        internal string newOid()
        {
            return meId + "." + (++count);
        }

        internal static JObject pack(string t, SyncObject o, RemoteData rd)
        {
            return pack(t, o.pid, o.oid, (o as CommRemoteObject)?.creator, rd);
        }

        static JObject pack(string t, string pid, string oid, string cr, RemoteData rd)
        {
            return new JObject { ["t"] = t, ["pid"] = pid, ["oid"] = oid, ["cr"] = cr, ["d"] = rd == null ? null : JObject.FromObject(rd) };
        }

        static RemoteData unpack(JToken m)
        {
            JToken d = m["d"];
            if (d == null || d.Type == JTokenType.Null) return null;
            return new RemoteData { tag = (string)d["tag"], source = d.ToString(Formatting.None), pid = (string)m["pid"], oid = (string)m["oid"], creator = (string)m["cr"] };
        }

        // Sends in order, one message after the other; nothing is sent in local mode or after close.
        internal void send(JObject m)
        {
            if (ws == null || closing) return;
            sending = sendAfter(sending, Encoding.UTF8.GetBytes(m.ToString(Formatting.None)));
        }

        async Task sendAfter(Task before, byte[] b)
        {
            await before;
            try
            {
                await ws.SendAsync(new ArraySegment<byte>(b), WebSocketMessageType.Text, true, default);
            }
            catch (Exception e)
            {
                fail(e);
            }
        }

        internal void remove(SyncObject o, RemoteData rd, bool quiet)
        {
            JObject m = pack("r", o, rd);
            m["quiet"] = quiet;
            send(m);
            if (rd != null) rd.source = JsonConvert.SerializeObject(rd);
            removed(o.pid, o.oid, rd, quiet);
        }

        void fail(Exception e)
        {
            if (!closing) errorCb(new ErrorBundle { msg = e.Message });
        }

        async void receive()
        {
            var buf = new byte[1 << 16];
            var text = new MemoryStream();
            try
            {
                while (true)
                {
                    var r = await ws.ReceiveAsync(new ArraySegment<byte>(buf), default);
                    if (r.MessageType == WebSocketMessageType.Close || closing) break;
                    text.Write(buf, 0, r.Count);
                    if (!r.EndOfMessage) continue;
                    try
                    {
                        onMessage(JObject.Parse(Encoding.UTF8.GetString(text.ToArray())));
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                    text.SetLength(0);
                }
                if (!closing) handler.onConnectedClose("closed by the server");
            }
            catch (Exception e)
            {
                fail(e);
            }
        }

        void onMessage(JObject m)
        {
            string from = (string)m["from"];
            switch ((string)m["t"])
            {
                case "joined":
                    joined((string)m["me"], (float)m["time"], m["players"].ToObject<string[]>());
                    break;
                case "ask":
                    repo(from);
                    AllSyncData a = handler.getCurrentInfoFunc(localRepo, (bool)m["comm"]);
                    send(new JObject
                    {
                        ["t"] = "sync", ["to"] = from,
                        ["objs"] = new JArray(a.objectList.Select(d => pack(null, d.pid, d.oid, d.creator, d))),
                        ["comms"] = new JArray(a.commList.Select(d => pack(null, d.pid, d.oid, d.creator, d)))
                    });
                    break;
                case "sync":
                    RemotePlayerRepo rpr = repo(from);
                    var all = new AllSyncData();
                    all.objectList.AddRange(m["objs"].Select(unpack));
                    all.commList.AddRange(m["comms"].Select(unpack));
                    handler.onRemoteFirstSync(rpr, all);
                    foreach (RemoteData rd in all.objectList.Concat(all.commList)) created(rpr, rd);
                    waiting?.Remove(from);
                    checkReady();
                    break;
                case "c":
                    created(repo(from), unpack(m));
                    break;
                case "u":
                    var ro = findSyncObject((string)m["pid"], (string)m["oid"]) as RemoteObject;
                    if (ro != null) ro.onRemoteUpdate(unpack(m));
                    break;
                case "r":
                    removed((string)m["pid"], (string)m["oid"], unpack(m), (bool)m["quiet"]);
                    break;
                case "left":
                    left(from, (string)m["heir"]);
                    break;
            }
        }

        void joined(string me, float time, string[] players)
        {
            meId = localRepo.pid = me;
            clockBase = time;
            clock.Restart();
            foreach (string p in players) repo(p);
            // The game marks itself in the room; then each player already there is asked for its
            // objects, the first also for the shared ones.
            handler.onSelfInRoom(localRepo, () =>
            {
                waiting = new HashSet<string>(players);
                for (int i = 0; i < players.Length; i++)
                {
                    send(new JObject { ["t"] = "ask", ["to"] = players[i], ["comm"] = i == 0 });
                }
                checkReady();
            });
        }

        void checkReady()
        {
            if (waiting == null || waiting.Count > 0) return;
            waiting = null;
            handler.onAllRemotePlayerReadyed(localRepo);
            connectCb(localRepo);
        }

        RemotePlayerRepo repo(string pid)
        {
            if (!remoteRepos.TryGetValue(pid, out RemotePlayerRepo r)) remoteRepos[pid] = r = new RemotePlayerRepo();
            return r;
        }

        IDictionary mapOf(string pid)
        {
            if (pid == CommRemoteRepo.PID) return commRepo.objectMap;
            if (pid == meId) return localRepo.map;
            return pid != null && remoteRepos.TryGetValue(pid, out RemotePlayerRepo r) ? r.map : null;
        }

        void created(RemotePlayerRepo rpr, RemoteData rd)
        {
            IDictionary map = rd == null ? null : mapOf(rd.pid);
            if (map == null || map.Contains(rd.oid)) return;
            RemoteObject ro = handler.onNewRemoteObjectCreated(rpr, rd);
            if (ro == null) return;
            ro.api = this;
            ro.pid = rd.pid;
            ro.oid = rd.oid;
            if (ro is CommRemoteObject c) c.creator = rd.creator;
            map[rd.oid] = ro;
        }

        void removed(string pid, string oid, RemoteData rd, bool quiet)
        {
            IDictionary map = mapOf(pid);
            SyncObject o = map?[oid] as SyncObject;
            map?.Remove(oid);
            if (!quiet && o != null) o.onRemoved(rd);
        }

        // A player left: what the game does not hand over (tanks) is removed here; the rest passes
        // to the heir the relay names (the longest in the room).
        void left(string who, string heir)
        {
            waiting?.Remove(who);
            if (remoteRepos.TryGetValue(who, out RemotePlayerRepo rpr))
            {
                remoteRepos.Remove(who);
                foreach (RemoteObject ro in rpr.map.Values.ToList())
                {
                    if (ro == null) continue;
                    LocalObject lo = heir == meId && handler.handoverToOther(ro) ? handler.handoverToMe(ro) : null;
                    if (lo != null) localRepo.create(lo);
                    else ro.onRemoved(null);
                }
            }
            foreach (CommRemoteObject c in commRepo.objectMap.Values.ToList())
            {
                if (c == null || c.creator != who) continue;
                if (handler.handoverToOther(c))
                {
                    c.creator = heir;
                }
                else
                {
                    commRepo.objectMap.Remove(c.oid);
                    c.onRemoved(null);
                }
            }
            checkReady();
        }
    }
}
