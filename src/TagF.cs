using UnityEngine;

/// <summary>
/// tag Field function
/// </summary>
public class TagF
{
	/// <summary>
	/// Tags travel as decimal strings of the enum value; int.Parse throws on text that is not an
	/// integer.
	/// </summary>
	public static Tag parse (string s)
	{
		int t = int.Parse (s);
		return (Tag)t;
	}

	public static string toString (Tag t)
	{
	
		return ((int)t) + "";
	}
}
