/*
 * JSON shape of a ping reply, a timestamp and a room list. The internal wsUrl is set locally and
 * is not deserialized.
 */
using System.Collections.Generic;

public class PingResult
{
	//time:1483114318.25497
	public string timestamp;
	public List<RoomInfo> list;
	public class RoomInfo{
		internal string wsUrl  = "NONE";
		public string roomId  = "NONE";//"TankIONO1";
		public int currentCount ;
		public int maxPlayerCount ;
		public string gameUid  = "NONE" ;

	}


}
