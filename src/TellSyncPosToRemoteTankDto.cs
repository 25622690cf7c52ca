using UnityEngine;
using RFNEet;

/// <summary>
/// Tell remote tank sync position. this packet is always need be sent.
/// </summary>
public class TellSyncPosToRemoteTankDto:RFNEet.InboxTellObjectData
{
	/// <summary>
	/// The tag is set here so every instance is routed as a predicted tank position.
	/// </summary>
	public TellSyncPosToRemoteTankDto ()
	{
		this.tag=TagF.toString(Tag.PredictTankPos);
	}

	public Pos pos;
}
