/// <summary>
/// Network message tagged NewFakeAi: a fake player's name and position with its model, weapon
/// index, nickname and score.
/// </summary>
public class FakeAiInitDto : CreateAiDto
{
    public ModelBundle mb;
    public int wid;
    public string nickname;
    public int score;

    /// <summary>
    /// Used when the message is read back from JSON.
    /// </summary>
    public FakeAiInitDto() : base(null, null)
    {
        tag = TagF.toString(Tag.NewFakeAi);
    }

    public FakeAiInitDto(CreateAiDto cad) : base(cad.name, cad.pos)
    {
        tag = TagF.toString(Tag.NewFakeAi);
    }
}
