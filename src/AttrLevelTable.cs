/*
 * Builds per-weapon lookup tables from inspector lists and decides which attributes a player may
 * raise at a given level. Awake stores this component as the shared instance, then indexes each
 * weapon's AttrConfig list by weapon ID, keeping both the ordered list and a by-type map, and
 * indexes attribute sprites by type. listBy walks the ordered list, while getAttrConfig and
 * getAttrImage read the maps, so all three work only after Awake has run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Character attribute level table. 掛在GameUI 上 
/// 必页有一个 attr mananger
/// </summary>
[Serializable]
public class AttrConfig
{
	public AttrType type;
	[Tooltip("屬性上限值")]
	public int max;

	/// <summary>
	/// 等級Shift 值
	/// </summary>
	[Tooltip("等級Shift 值")]
	public int shift;
	/// <summary>
	/// Divisor for the level allowance in listBy; it must not be zero, since listBy divides by it.
	/// </summary>
	[Tooltip("屬性間隔")]
	public int period=1;


}

[Serializable]
public class WeaponAttrTree
{
	public TDSTK.Weapon weapon;
	public List<AttrConfig> tree;
}

[Serializable]
public class AttrImage
{
	public AttrType type;
	public Sprite  sprite;
}

public class AttrLevelTable : MonoBehaviour
{


	public List<AttrImage> attrImgs;
	public List<WeaponAttrTree> attrTrees;

	private  Dictionary<AttrType ,AttrImage> _attrImgMap=new Dictionary<AttrType ,AttrImage>();

	/// <summary>
	/// Key is the weapon ID; each value holds the same configs as an ordered list and as a by-type
	/// map.
	/// </summary>
	private  Dictionary<int,AttrTreeBundle> _map=new Dictionary<int, AttrTreeBundle>();
	public class AttrTreeBundle
	{
		public List<AttrConfig> tree;
		public Dictionary<AttrType ,AttrConfig> map;
	}

	/// <summary>
	/// Set in Awake; if several tables wake, the last one is kept.
	/// </summary>
	private static AttrLevelTable instance=null;

	void Awake(){
		instance=this;

		foreach (WeaponAttrTree ap in attrTrees) {

			AttrTreeBundle b=new AttrTreeBundle();
			b.map=genAttrTypeMap(ap);
			b.tree=ap.tree;
			try{
				// Dictionary.Add throws on a repeated weapon ID; the catch logs it and the first
				// bundle stays.
				_map.Add(ap.weapon.ID,b);
			}catch(Exception e){
				Debug.LogError("key="+ap.weapon.weaponName+" e="+e);
			}
		}


		foreach (AttrImage ap in attrImgs) {
			try{
				_attrImgMap.Add(ap.type,ap);
			}catch(Exception e){
				Debug.LogError("key="+ap.type+" e="+e);
			}
		}
	}

	private Dictionary<AttrType ,AttrConfig> genAttrTypeMap(WeaponAttrTree ap){
		Dictionary<AttrType ,AttrConfig> attrTypeMap=new Dictionary<AttrType, AttrConfig> ();

		foreach (AttrConfig att in ap.tree) {
			try{
				// A repeated type keeps its first config in the map, but the list in tree still
				// holds both, so listBy checks both.
				attrTypeMap.Add(att.type,att);
			}catch(Exception e){
				Debug.LogError("key="+att.type+" e="+e);
			}
		}
		return attrTypeMap;

	}



	/// <summary>
	/// 列出 AttrLevel . 可以升級的屬性
	/// </summary>
	/// <returns>The by.</returns>
	/// <param name="w">Weapon.</param>
	/// <param name="level">Level. 從1 開始算</param>
	/// <param name="attr">Attr.</param>
	public List<AttrType> listBy(TDSTK.Weapon w,int level,TBCAttr attr){
				

		try{
		List<AttrType> userPass=new List<AttrType> ();

		// An unknown weapon ID throws KeyNotFoundException, which the catch logs and rethrows.
		AttrTreeBundle b=_map[w.ID];
		foreach (AttrConfig c in b.tree) {
			// Example: level 5, shift 1, period 3 gives shifted 6 and times 2 (integer division),
			// so the type is offered while its user-added value is 0 or 1 and also below max.
			int shifted=level+c.shift;

			int times=shifted/c.period;
			if( attr.getValue(c.type,TBCAttr.ValueFilter.JustUserPlus) <c.max &&
			   times>attr.getValue(c.type,TBCAttr.ValueFilter.JustUserPlus)
			   ){
				userPass.Add(c.type);
			}
		}
		return userPass;
		}catch(Exception e){

			Debug.Log("Weapon w="+w.weaponName+" level="+level+" error="+e);
			throw e;
		}
	}

	public AttrConfig getAttrConfig(int weaponId,AttrType t){
		// Throws KeyNotFoundException if the weapon or the type has no entry.
		AttrTreeBundle b=_map[weaponId];
		return b.map[t];
	}

	public AttrImage getAttrImage(AttrType at){
		try{
			return _attrImgMap[at];
		}catch(Exception e){
			Debug.Log("getAttrImage key="+at+" error="+e);
			throw e;
		}
	}

	public static AttrLevelTable getInstance(){
		return instance;
	}


}
