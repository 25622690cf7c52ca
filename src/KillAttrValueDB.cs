/*
 * Holds, per weapon, the attribute bonuses for each step of a kill streak. Every instance sits on
 * one prefab loaded from Resources and is keyed by weaponName on the first getDB call. Each
 * KillLeve row maps attribute types to bonuses through a dictionary built on its first lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KillAttrValueDB : MonoBehaviour
{

    public string weaponName;

    [Serializable]
    public class AttrPlusValue
    {
        public AttrType type;
        public int value;

    }
    [Serializable]
    public class KillLeve
    {
        public List<AttrPlusValue> list = new List<AttrPlusValue>();
        /// <summary>
        /// Filled lazily from list; a repeated AttrType in list makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<AttrType, int> _m = new Dictionary<AttrType, int>();
        public int getValue(AttrType at)
        {
            if (_m.Count <= 0)
            {
                injectMap();
            }

            if (_m.ContainsKey(at))
            {
                return _m[at];
            }
            else
            {
                return 0;
            }
        }
        private void injectMap()
        {
            foreach (AttrPlusValue e in list)
            {
                _m.Add(e.type, e.value);
            }
        }
    }
    public List<KillLeve> killLeve = new List<KillLeve>();



    public int getValue(int killNum, AttrType at)
    {
        // Indexes outside the table give 0, for example an index of -1 or one equal to
        // killLeve.Count.
        if (killNum < killLeve.Count && killNum >= 0)
        {
            return killLeve[killNum].getValue(at);
        }
        else
        {
            return 0;
        }

    }


    private static Dictionary<string, KillAttrValueDB> _map = new Dictionary<string, KillAttrValueDB>();

    private static void injectMap()
    {

        GameObject go = Resources.Load<GameObject>("KillAttrValueDB");
        var arr = go.GetComponents<KillAttrValueDB>();
        foreach (var e in arr)
        {
            _map.Add(e.weaponName, e);
        }
    }

    public static KillAttrValueDB getDB(string weaponName)
    {
        // Unknown weapon names return null, and two components with the same weaponName make the
        // load throw.
        if (_map.Count <= 0)
        {
            injectMap();
        }
        return _map.ContainsKey(weaponName) ? _map[weaponName] : null;
    }
}
