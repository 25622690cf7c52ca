/*
 * Holds the inspector-configured tank model series, each a list of turret and body pairs unlocked
 * at a required level. It maps a level to a model set, and maps between a set and its series and
 * position indices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ModelSet
{
    public int requireLevel;
    public GameObject turret;
    public GameObject body;
}

[Serializable]
public class ModelSeries
{
    public string name;
    public List<ModelSet> list;
}

public class ModelEvolutionTree : MonoBehaviour
{
    public List<ModelSeries> modelSeries = new List<ModelSeries>();

    /// <summary>
    /// Picks the set with the highest requireLevel not above level. With requirements 1, 10 and 30
    /// and level 15, the differences are 14, 5 and -15, so the 10 set wins. Returns null if every
    /// requirement is above level.
    /// </summary>
    internal ModelSet get(int sid, int level)
    {
        List<ModelSet> sets = modelSeries[sid].list;
        int last = 999999;
        ModelSet ans = null;
        foreach (var set in sets)
        {
            int less = level - set.requireLevel;
            if (less >= 0 && less < last)
            {
                last = less;
                ans = set;
            }
        }
        return ans;
    }

    internal ModelSet random()
    {
        int i = UnityEngine.Random.Range(0, modelSeries.Count - 1);
        int level = UnityEngine.Random.Range(1, 75);
        return get(i, level);
    }

    /// <summary>
    /// Matches by reference and leaves both indices at -1 when the set is in no series.
    /// </summary>
    internal ModelSetIdx getIndex(ModelSet ms)
    {
        ModelSetIdx idx = new ModelSetIdx();
        for (int i = 0; i < modelSeries.Count; i++)
        {
            List<ModelSet> sets = modelSeries[i].list;
            for (int j = 0; j < sets.Count; j++)
            {
                ModelSet item = sets[j];
                if (item == ms)
                {
                    idx.eId = j;
                    idx.sid = i;
                    return idx;
                }
            }
        }
        return idx;
    }

    internal ModelSet get(ModelSetIdx idx)
    {
        return modelSeries[idx.sid].list[idx.eId];
    }
}

public class ModelSetIdx
{
    public int sid = -1;
    public int eId = -1;
}
