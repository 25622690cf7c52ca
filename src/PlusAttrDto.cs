/*
 * Carries attribute increases as a tagged remote message. The two-argument constructor builds a
 * single-entry message tagged PlusAttr. getBundle returns that single entry as a Bundle, throws
 * when two or more entries exist, and returns a default Bundle (value 0) when the map is empty.
 */
using UnityEngine;
using RFNEet;
using System.Collections.Generic;
using System;

public class PlusAttrDto:RFNEet.RemoteData
{

	public PlusAttrDto(){
	}
		
	public PlusAttrDto(AttrType at ,int v){
		plus .Add (at, v);
		tag=TagF.toString(Tag.PlusAttr);
	}

	public Dictionary<AttrType ,int> plus=new Dictionary<AttrType, int>();

	public Bundle getBundle(){
		Bundle b=new Bundle ();
		if (plus.Count >= 2) {
						throw new Exception("it`s some issue="+plus);
				}
		foreach (AttrType t in plus.Keys){
			b.type=t;
			b.value=plus[t];
		}
		return b;
	}

	public class Bundle{
		public AttrType type;
		public int value;
	}

}
