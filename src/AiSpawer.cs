using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the shared AIs that other clients announce, from the prefab of the announced name.
/// </summary>
public class AiSpawer : MonoBehaviour
{
    public List<CommRemoteAi> aiPrefabs = new List<CommRemoteAi>();

    /// <summary>
    /// Returns null when no prefab has that name.
    /// </summary>
    internal T create<T>(string name, Vector3 pos) where T : Component
    {
        foreach (var prefab in aiPrefabs)
        {
            if (prefab.name == name)
            {
                var ai = Instantiate(prefab);
                ai.name = name;
                ai.transform.position = pos;
                return ai.GetComponent<T>();
            }
        }
        return null;
    }
}
