/*
 * Network message for a player score. Only the int constructor sets the message tag.
 */
using UnityEngine;

/**
 * 玩家分數
 */
public class ScoreUpdateDto:RFNEet.RemoteData
{
	public int score;

	public ScoreUpdateDto ():base()
	{
	}

	public ScoreUpdateDto (int s):base()
	{
		this.score = s;
		this.tag = TagF.toString (Tag.ScoreUpdate);
	}

}
