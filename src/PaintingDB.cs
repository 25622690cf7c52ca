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


    internal Material get(int paitId) {
        return configs[paitId].material;
    }

    public List<PaintingConfig> list(bool visible) {
        List<PaintingConfig> piats = new List<PaintingConfig>();
        foreach (PaintingConfig p in configs) {
            if (p.visible == visible)
                piats.Add(p);
        }
        return piats;
    }


    internal int randomPaitId(bool visible) {
        List<PaintingConfig> vp = list(visible);
        return vp[Random.Range(0,vp.Count)].id;
    }
}
