// Stand-in for RFNEet, a room-sync library: the object maps — this player's objects, each other
// player's, and the room's shared ones.
using System.Collections.Generic;

namespace RFNEet
{
    public class LocalPlayerRepo
    {
        public string pid { get; internal set; }
        internal readonly Dictionary<string, LocalObject> map = new Dictionary<string, LocalObject>();
        readonly SyncCenter sc;

        internal LocalPlayerRepo(SyncCenter sc)
        {
            this.sc = sc;
        }

        // Gives the object its ids without telling anyone.
        public void inject(LocalObject o)
        {
            o.api = sc;
            o.pid = pid;
            o.oid = sc.newOid();
            map[o.oid] = o;
        }

        // Announces the object (its genInitDto) to every other client.
        public void create(LocalObject o)
        {
            if (o.oid == null) inject(o);
            sc.send(SyncCenter.pack("c", o, o.genInitDto()));
        }
    }

    public class RemotePlayerRepo
    {
        internal readonly Dictionary<string, RemoteObject> map = new Dictionary<string, RemoteObject>();

        public Dictionary<string, RemoteObject> getMap()
        {
            return map;
        }
    }

    public class CommRemoteRepo
    {
        internal const string PID = "comm";
        public readonly Dictionary<string, CommRemoteObject> objectMap = new Dictionary<string, CommRemoteObject>();
        readonly SyncCenter sc;

        internal CommRemoteRepo(SyncCenter sc)
        {
            this.sc = sc;
        }

        // Registers a shared object with this client as its creator and announces it.
        public void create(CommRemoteObject o)
        {
            o.api = sc;
            o.pid = PID;
            o.oid = sc.newOid();
            o.creator = sc.meId;
            objectMap[o.oid] = o;
            sc.send(SyncCenter.pack("c", o, o.genInitDto()));
        }
    }
}
