/*
 * Pairs an effect ID with the prefab that is instantiated for it, and is serialized so lists of
 * these pairs can be edited in the inspector.
 */
using UnityEngine;
using System;

[Serializable]
public class EffectPrefab
{
	public int effectId;
	public Transform prefab;
}
