/*
 * Holds the saved account data and all tanks keyed by id string. It is deserialized at schema 2 or
 * 3 and written back by RecordStoreUtils.save, which increments dataVersion.
 */
using System;
using System.Collections.Generic;
using UnityStomp;

public class Record
	{
		//作为依赖的版本
		public int version;
		//作为编辑的版本
		public int dataVersion;
		public string uid;

		public Boolean cloudBinded;
		public string email;
		public string password;

		public int mobilePlayTimes;
		public DateTime videoRewardAt;
		public int expReward;

		public Dictionary<String, TankRecord> tankMap = new Dictionary<String, TankRecord>();

		public Record()
		{

		}

		public Record(int version, string uid)
		{
			this.version = version;
			this.uid = uid;
		}

		internal bool isEmpty()
		{
			return tankMap.Count == 0 && expReward <= 0;
		}

		/// <summary>
		/// Replaces any tank already under key instead of throwing like Dictionary.Add.
		/// </summary>
		public void put(String key, TankRecord tankR)
		{
			if (tankMap.ContainsKey(key))
			{
				tankMap.Remove(key);
			}
			tankMap.Add(key, tankR);
		}

		public void removeTank(string key)
		{
			if (tankMap.ContainsKey(key))
			{
				tankMap.Remove(key);
			}
		}

		/// <summary>
		/// Uses a key from UidUtils.getRandomNumber(12); Dictionary.Add throws if that key already
		/// exists.
		/// </summary>
		public String createTank(TankRecord tr) {
			var name = UnityStomp.UidUtils.getRandomNumber(12);
			tankMap.Add(name, tr);

			return name;

		}

		/// <summary>
		/// Throws KeyNotFoundException for an unknown key.
		/// </summary>
		internal TankRecord getTank(string key)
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
