/*
 * Saved state of one tank inside Record.tankMap; a new record starts at level 1.
 */
using System.Collections.Generic;
public class TankRecord
{

    public string id;

    public string name;

    public int exp;

    public int seriesId;

    public int weaponId;

    public int paintId;

    public Dictionary<AttrType, int> attrMap = new Dictionary<AttrType, int>();

    public List<AttrType> attrHistory = new List<AttrType>();
    public int level = 1;
}
