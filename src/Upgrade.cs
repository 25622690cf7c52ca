/// <summary>
/// One step of the record schema upgrade: takes the older record and returns the next one.
/// </summary>
public interface Upgrade
{
    object upgrade(object i);
}
