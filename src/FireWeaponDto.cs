/*
 * Network message for a weapon firing, with rotation and cursor position.
 */
using UnityEngine;


public class FireWeaponDto:RFNEet.RemoteData
{

	public QuaternionDto rotation;
	public Pos cursorPos = new Pos ();

	public FireWeaponDto ():base()
	{
		this.tag = TagF.toString (Tag.FireWeapon);
	}
}
