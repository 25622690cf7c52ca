/*
 * Holds a named list of type and value pairs for a weapon, serialized for editing in the
 * inspector.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class TypeAttrValue
{
	public AttrType type;
	public int value;
}

[Serializable]
public class WeaponInitAttr
{
	public string name;
	//抗性
	public List<TypeAttrValue> vlues=new List<TypeAttrValue>();

	/// <summary>
	/// As an internal field it is skipped by Unity's serializer, and it starts empty.
	/// </summary>
	internal Dictionary<AttrType,int> map=new Dictionary<AttrType, int>();
}
