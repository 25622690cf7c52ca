/*
 * Plain copy of a Quaternion's four parts. toQuaternion rebuilds it, passing x, y, z before w as
 * Unity's constructor expects.
 */
using UnityEngine;

public class QuaternionDto
{

	public float w;
	public float x;
	public float y;
	public float z;

	public QuaternionDto (Quaternion q)
	{
		this.w = q.w;
		this.x = q.x;
		this.y = q.y;
		this.z = q.z;
	}

	public Quaternion toQuaternion ()
	{
		return new Quaternion (this.x, this.y, this.z, this.w);
	}
}
