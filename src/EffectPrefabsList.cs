/*
 * Holds the effect ID and prefab pairs that EffectShower loads from the "EffectList" resource.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectPrefabsList : MonoBehaviour
{
	public List<EffectPrefab> effectPrefabs=new List<EffectPrefab>();
}
