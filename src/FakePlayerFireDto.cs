using RFNEet;

/// <summary>
/// Network message tagged FakeAiFire: turret rotation, shooting state, score and position.
/// </summary>
public class FakePlayerFireDto : RemoteData
{
    public QuaternionDto q;
    public bool shooting;
    public int score;
    public Pos pos;
    public FakePlayerFireDto()
    {
        tag = TagF.toString(Tag.FakeAiFire);
    }
}
