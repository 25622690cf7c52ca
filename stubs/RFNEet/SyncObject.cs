// Stand-in for RFNEet, a room-sync library: the synced objects. Each has its player id (pid, or
// CommRemoteRepo.PID for shared objects) and an object id (oid) that are the same on every client.
using UnityEngine;

namespace RFNEet
{
    public abstract class SyncObject : MonoBehaviour
    {
        public string pid { get; internal set; }
        public string oid { get; internal set; }
        public SyncCenter api { get; internal set; }

        internal abstract void onRemoved(RemoteData rd);

        // Stamps a message with this object's ids, so a newcomer can build the object from it.
        public void setup(RemoteData rd)
        {
            rd.pid = pid;
            rd.oid = oid;
            rd.creator = (this as CommRemoteObject)?.creator;
        }

        // An update to this object on every other client.
        public void post(RemoteData rd)
        {
            if (api != null) api.send(SyncCenter.pack("u", this, rd));
        }

        // Removes this object on every client, this one included: each gets onRemoved(rd).
        public void postRemoveSelf(RemoteData rd)
        {
            if (api != null) api.remove(this, rd, false);
        }

        // Drops this object from the sync on every client without onRemoved.
        public void removeMe()
        {
            if (api != null) api.remove(this, null, true);
        }
    }

    public abstract class LocalObject : SyncObject
    {
        internal abstract RemoteData genInitDto();
    }

    public abstract class RemoteObject : SyncObject
    {
        internal abstract void onRemoteUpdate(RemoteData rd);

        // A message to the owner of this object.
        public void tellLocalObject(InboxTellObjectData d)
        {
            if (api == null) return;
            var m = SyncCenter.pack("tell", this, d);
            m["to"] = pid;
            api.send(m);
        }
    }

    // Shared by the room: its creator drives it, and every client can post and remove it.
    public abstract class CommRemoteObject : RemoteObject
    {
        public string creator { get; internal set; }

        public abstract RemoteData genInitDto();

        public bool isSelfCreator()
        {
            return api != null && creator == api.meId;
        }
    }
}
