/*
 * Old shape of the saved record, read when the stored schema version is 1. Record1UpgradeRecord
 * converts it and requires version to still be 0, as both constructors leave it.
 */
using System;
using System.Collections.Generic;

public class Record1
{

	public int version;

	public string uid;
	public Dictionary<String, TankRecord1> tankMap = new Dictionary<String, TankRecord1>();

	public Record1()
	{

	}

	public Record1(string uid)
	{
		this.uid = uid;

	}

	public void put(String key, TankRecord1 tankR)
	{
		if (tankMap.ContainsKey(key))
		{
			tankMap.Remove(key);
		}
		tankMap.Add(key, tankR);
	}

	public String createTank(TankRecord1 tr) {
		var name = UnityStomp.UidUtils.getRandomNumber(12);
		tankMap.Add(name, tr);

		return name;

	}

	internal TankRecord1 getTank(string key)
	{
		return tankMap[key];
	}

	public bool hasAnyTank()
	{
		return tankMap.Count > 0;
	}

	public List<string> listTankKeys()
	{
		return new List<string>(tankMap.Keys);
	}
}
