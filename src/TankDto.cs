using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// tank dto. to be send to remote server
/// </summary>
public class TankDto:RFNEet.RemoteData
{
	/// <summary>
	/// Serialized state of one tank sent to the remote server.
	/// </summary>
	public string name;
	public int    seriesId;
	public int    modelLevel=1;
	public int    weapon;
	public bool   stoned;
	public int    killnum;
	public float  killTimeleft;
	public int    paintId;
	public int    score;

	/// <summary>
	/// Initialized so a new dto always carries a position and an empty attribute map.
	/// </summary>
	public Pos pos=new Pos();
	public Dictionary<AttrType ,int> attr=new Dictionary<AttrType ,int>();



}
