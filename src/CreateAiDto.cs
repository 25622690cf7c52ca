using RFNEet;

/// <summary>
/// Network message tagged NewAi: a shared AI's prefab name and position.
/// </summary>
public class CreateAiDto : RemoteData
{
    public string name;
    public Pos pos;
    public CreateAiDto(string name, Pos pos)
    {
        tag = TagF.toString(Tag.NewAi);
        this.name = name;
        this.pos = pos;
    }
}
