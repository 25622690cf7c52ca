using UnityEngine;

public class Pos
{
	public float x;
	public float y;

	public Pos ()
	{
	}

	public Pos (Vector2 v)
	{
		this.x = v.x;
		this.y = v.y;
	}

	/// <summary>
	/// Maps onto the ground plane: Vector3 (3, 7, 5) becomes x 3, y 5, and the height is dropped.
	/// </summary>
	public Pos (Vector3 v)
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
	public Vector3 toVector3 (float org3dY = 0)
	{//Y is unchange
		// Height comes from the caller, so (3, 5) with org3dY 1 gives (3, 1, 5).
		return new Vector3 (this.x, org3dY, this.y);
	}
}
