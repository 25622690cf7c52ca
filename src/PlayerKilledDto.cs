/*
 * Network message sent when a player dies, with level, experience and killer.
 */
using UnityEngine;

public class PlayerKilledDto:RFNEet.RemoteData
{
	public int level ;
	public int exp ;
	public string killer ;

	public PlayerKilledDto ():base()
	{
		this.tag = TagF.toString (Tag.Killed);
	}
}
