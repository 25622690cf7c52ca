/// <summary>
/// Wraps one AttrType to decide whether a change to it is posted. LocalTank.onAttrPlusCb makes one
/// through i and posts the increase only when isSync is true.
/// </summary>
public class AttrTypeF
{
    private AttrType type;

    private AttrTypeF(AttrType at)
    {
        type = at;
    }

    public static readonly AttrType[] orgTypes = new AttrType[] { AttrType.Hp, AttrType.Repair, AttrType.MoveSpeed };

    /// <summary>
    /// The listed types return false and stay local; any other type, such as MoveSpeed, returns
    /// true.
    /// </summary>
    public bool isSync()
    {
        switch (type)
        {
            case AttrType.ClipSize:
            case AttrType.AmmoCap:
            case AttrType.ReloadDuration:
            case AttrType.Hp:
            case AttrType.Repair:
            case AttrType.Def:
                return false;
            default:
                return true;
        }
    }

    public static AttrTypeF i(AttrType at)
    {
        return new AttrTypeF(at);
    }
}
