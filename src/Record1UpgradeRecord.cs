/*
 * Converts a Record1 into a Record stamped version 2, copying the uid and each tank's scalar
 * fields under the same keys. Other Record fields keep their defaults. RecordStoreUtils runs it
 * for stored schema 1.
 */
using System;
using System.Collections.Generic;

public class Record1UpgradeRecord : Upgrade
{
	public Object upgrade (Object i)
	{
		Record1 r1 = (Record1)i;
		verify (r1);
		return new Record{
			uid = r1.uid,
			version = 2,
			tankMap = upgradeTanks(r1.tankMap)
		};
	}

	private void verify(Record1 r1)
	{
		// Any version other than 0 aborts the upgrade with an exception.
		if (r1.version != 0)
		{
			throw new Exception ("this in pisible version=" + r1.version);
		}
	}

	private Dictionary<string, TankRecord> upgradeTanks (Dictionary<string, TankRecord1> tankMap)
	{
		Dictionary<string, TankRecord> ans = new Dictionary<string, TankRecord>();
		foreach (var key in tankMap.Keys){
			TankRecord1 tr1 = tankMap [key];
			TankRecord tr = new TankRecord ();
			tr.exp = tr1.exp;
			tr.id = tr1.id;
			tr.level = tr1.level;
			tr.name = tr1.name;
			tr.paintId = tr1.paintId;
			tr.seriesId = tr1.seriesId;
			tr.weaponId = tr1.weaponId;
			ans.Add (key, tr);
		}
		return ans;
	}
}
