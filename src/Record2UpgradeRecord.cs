using System;
using System.Collections.Generic;

/// <summary>
/// Step from schema 2 to 3; the data shape is unchanged, and each tank is rebuilt into a fresh
/// TankRecord.
/// </summary>
public class Record2UpgradeRecord : Upgrade
{
    public Object upgrade(Object i)
    {
        Record r1 = (Record)i;
        verify(r1);
        return new Record
        {
            uid = r1.uid,
            version = 3,
            dataVersion = r1.dataVersion,
            cloudBinded = r1.cloudBinded,
            email = r1.email,
            password = r1.password,
            mobilePlayTimes = r1.mobilePlayTimes,
            videoRewardAt = r1.videoRewardAt,
            expReward = r1.expReward,
            tankMap = upgradeTanks(r1.tankMap)
        };
    }

    private void verify(Record r1)
    {
        // Input must carry version 2, which is what the previous upgrade step writes.
        if (r1.version != 2)
        {
            throw new Exception("this in pisible version=" + r1.version);
        }
    }

    /// <summary>
    /// As in the version-1 step, only the listed scalar fields survive; attrMap and attrHistory
    /// come out empty.
    /// </summary>
    private Dictionary<string, TankRecord> upgradeTanks(Dictionary<string, TankRecord> tankMap)
    {
        Dictionary<string, TankRecord> ans = new Dictionary<string, TankRecord>();
        foreach (var key in tankMap.Keys)
        {
            TankRecord tr1 = tankMap[key];
            TankRecord tr = new TankRecord();
            tr.exp = tr1.exp;
            tr.id = tr1.id;
            tr.level = tr1.level;
            tr.name = tr1.name;
            tr.paintId = tr1.paintId;
            tr.seriesId = tr1.seriesId;
            tr.weaponId = tr1.weaponId;
            ans.Add(key, tr);
        }
        return ans;
    }
}
