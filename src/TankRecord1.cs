/*
 * Tank entry of the old Record1 shape, keyed by AttrType1; Record1UpgradeRecord copies its scalar
 * fields into TankRecord.
 */
using System.Collections.Generic;
public class TankRecord1
{

    public string id;

    public string name;

    public int exp;

    public int seriesId;

    public int weaponId;

    public int paintId;

    public Dictionary<AttrType1, int> attrMap = new Dictionary<AttrType1, int>();

    public List<AttrType1> attrHistory = new List<AttrType1>();
    public int level = 1;
}
