/*
 * Upgrades a version 2 Record to version 3. It copies the account fields and rebuilds the tank map
 * with new TankRecord instances under the same keys. RecordStoreUtils runs it for stored schema 2,
 * including the output of Record1UpgradeRecord.
 */
using System;
using System.Collections.Generic;

public class Record2UpgradeRecord : Upgrade
{
    public Object upgrade(Object i)
    {
        Record r2 = (Record)i;
        verify(r2);
        return new Record
        {
            uid = r2.uid,
            version = 3,
            dataVersion = r2.dataVersion,
            cloudBinded = r2.cloudBinded,
            email = r2.email,
            password = r2.password,
            mobilePlayTimes = r2.mobilePlayTimes,
            videoRewardAt = r2.videoRewardAt,
            expReward = r2.expReward,
            tankMap = upgradeTanks(r2.tankMap)
        };
    }

    private void verify(Record r2)
    {
        // Throws for any version other than 2. Record1UpgradeRecord stamps its output 2, so
        // chained upgrades pass.
        if (r2.version != 2)
        {
            throw new Exception("this in pisible version=" + r2.version);
        }
    }

    private Dictionary<string, TankRecord> upgradeTanks(Dictionary<string, TankRecord> tankMap)
    {
        Dictionary<string, TankRecord> ans = new Dictionary<string, TankRecord>();
        foreach (var key in tankMap.Keys)
        {
            TankRecord tr2 = tankMap[key];
            TankRecord tr = new TankRecord();
            tr.exp = tr2.exp;
            tr.id = tr2.id;
            tr.level = tr2.level;
            tr.name = tr2.name;
            tr.paintId = tr2.paintId;
            tr.seriesId = tr2.seriesId;
            tr.weaponId = tr2.weaponId;
            ans.Add(key, tr);
        }
        return ans;
    }
}
