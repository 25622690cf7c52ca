/*
 * Empty class with only a no-argument constructor and no members.
 */
using UnityEngine;

public class UserDataCenter
{
	public UserDataCenter ()
	{

	}
}
