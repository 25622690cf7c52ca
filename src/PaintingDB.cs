/*
 * Holds the paint configurations and filters them by their visible flag; randomPaintId picks
 * uniformly among the configs whose flag matches.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class PaintingConfig {
    public int id;
    public string name;
    public Material material;
    public bool visible;
}



public class PaintingDB : MonoBehaviour {

    public List<PaintingConfig> configs = new List<PaintingConfig>();


    internal Material get(int paintId) {
        return configs[paintId].material;
    }

    public List<PaintingConfig> list(bool visible) {
        List<PaintingConfig> paints = new List<PaintingConfig>();
        foreach (PaintingConfig p in configs) {
            if (p.visible == visible)
                paints.Add(p);
        }
        return paints;
    }


    internal int randomPaintId(bool visible) {
        List<PaintingConfig> vp = list(visible);
        // An empty filtered list makes Random.Range(0, 0) return 0, and the indexer then throws.
        return vp[Random.Range(0,vp.Count)].id;
    }
}
