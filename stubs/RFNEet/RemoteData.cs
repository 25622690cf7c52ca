// Stand-in for RFNEet, a room-sync library: the messages. A message travels as JSON (Newtonsoft);
// a received one keeps its text, read back with to<T>().
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RFNEet
{
    public class RemoteData
    {
        public string tag;
        // Not sent as fields: the raw text of a received message, and the ids stamped by SyncObject.setup.
        internal string source, pid, oid, creator;

        public T to<T>()
        {
            return JsonConvert.DeserializeObject<T>(source);
        }

        public string getSource()
        {
            return source;
        }
    }

    public class RemoteBroadcastData : RemoteData { }

    public class InboxTellObjectData : RemoteData { }

    // What one player hands a newcomer: its own objects and, from one player, the shared ones.
    public class AllSyncData
    {
        public List<RemoteData> objectList = new List<RemoteData>();
        public List<RemoteData> commList = new List<RemoteData>();
    }

    public class ErrorBundle
    {
        internal string msg;

        public override string ToString()
        {
            return msg;
        }
    }
}
