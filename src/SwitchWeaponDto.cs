/*
 * Network message announcing a switch to weapon wid.
 */
using UnityEngine;

/**
 * 換武器
 */
public class SwitchWeaponDto:RFNEet.RemoteData
{
	public int wid ;

	public SwitchWeaponDto (int wid):base()
	{
		this.wid = wid;
		this.tag = TagF.toString (Tag.SwtichWeapon);
	}
}
