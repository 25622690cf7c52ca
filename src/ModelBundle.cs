/// <summary>
/// Plain pair of a model set index and a paint id.
/// </summary>
public class ModelBundle
{
    public ModelSetIdx mIdx;
    public int paintId;

}
