using UnityEngine;

/// <summary>
/// Same mapping as Pos, but as a message of its own.
/// </summary>
public class PosDto:RFNEet.RemoteData
{
	public float x;
	public float y;

	public PosDto ():base()
	{
	}

	public PosDto (Vector2 v)
	{
		this.x = v.x;
		this.y = v.y;
	}

	/// <summary>
	/// Vector3 (3, 7, 5) stores x 3 and y 5. The height 7 is lost, and toVector3 takes it from its
	/// argument.
	/// </summary>
	public PosDto (Vector3 v)
	{
		this.x = v.x;
		this.y = v.z;	//Z or Y
	}

	/// <summary>
	/// 以2D的方式轉成 Vector2
	/// </summary>
	/// <returns>The vector2.</returns>
	public Vector2 toVector2 ()
	{
		return new Vector2 (this.x, this.y);
	}


	/// <summary>
	/// 以3D的方式轉成Vector3
	/// </summary>
	/// <returns>The vector3.</returns>
	/// <param name="org3dY">Org3d y.</param>
	public Vector3 toVector3 (float org3dY)
	{
		//Y is unchange
		return new Vector3 (this.x, org3dY, this.y);
	}
}
