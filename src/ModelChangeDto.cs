/*
 * Network message announcing a new level, with its position.
 */
using UnityEngine;


/**
 * 等級改變
 */
public class ModelChangeDto:RFNEet.RemoteData
{


	public int level;
	public Pos pos;

	public ModelChangeDto ():base()
	{
		this.tag = TagF.toString (Tag.ModelChange);	
	}
}
