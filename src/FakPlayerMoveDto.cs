using RFNEet;

/// <summary>
/// Network message tagged FakeAiMove: position and move direction (x, z in moveTo).
/// </summary>
public class FakPlayerMoveDto : RemoteData
{
    public Pos pos;
    public Pos moveTo;
    public FakPlayerMoveDto()
    {
        tag = TagF.toString(Tag.FakeAiMove);
    }
}
