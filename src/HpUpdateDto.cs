/*
 * Network message carrying a health fraction from 0 to 1 and a position.
 */
using UnityEngine;


public class HpUpdateDto : RFNEet.RemoteData
{

	public float p;//percent 0 - 1 
	public Pos pos;

	public HpUpdateDto () :base()
	{
		this.tag = TagF.toString (Tag.HpUpdate);
	}

}
