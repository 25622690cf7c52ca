/*
 * Network message for a tank effect, with a position and an effect id.
 */
using UnityEngine;


public class EffectDto:RFNEet.RemoteData
{

	public Pos pos;
	public int id;
	public EffectDto():base(){
		this.tag = TagF.toString (Tag.TankEffect);
	}
}
