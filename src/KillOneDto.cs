/*
 * Network message for a kill, built from num, dn and a position.
 */
using UnityEngine;

public class KillOneDto:RFNEet.RemoteData
{

	public int num;
	public Pos pos;
	public string dn;
	public KillOneDto (int num ,string dn, Pos pos):base()
	{
		this.tag = TagF.toString (Tag.KillOne);
		this.num = num;
		this.pos = pos;
		this.dn = dn;
	}
}
