/*
 * Network message for tank movement: boost flag, direction, server time, position.
 */
using UnityEngine;

public class MoveDto : RFNEet.RemoteData
{
	public bool boosting;
	public Pos direction;
	public float serverTime;
	public Pos pos;

	public MoveDto ():base()
	{
		this.tag = TagF.toString (Tag.MoveTank);
	}
}
