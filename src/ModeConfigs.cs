/*
 * Holds per-mode settings and, in Awake, picks the config for the mode given by a scene
 * GameModeLoadHandler, or defaulMode if there is none. Other code reads that choice through the
 * static i() and its config property.
 */
using System.Collections.Generic;
using UnityEngine;
using TDSTK;
using System;

[Serializable]
public class GameModeConfig{
	public GameMode mode;
	[Tooltip("使用單機連線")]
	public bool wsLocal;
	[Tooltip("使用一般玩家塗裝")]
	public bool fakePlayerUseVisblePaiting;
	[Tooltip("假玩家名稱隨機")]
	public bool fakePlayerNameRandomed;
	[Tooltip("假玩家名稱")]
	public string fakePlayerName;
	[Tooltip("假玩家攻擊真玩家的加權值")]
	public int fakePlayerHitRealPlayerPoint = 100;
	[Tooltip("假玩家受到傷害倍率")]
	public float fakePlayerInjuryRate = 0.5f;
	[Tooltip("假玩家受到真玩家給予傷害倍率")]
	public float fakePlayerInjuryRateByRealPlayer = 1f;
	[Tooltip("玩家Exp倍率")]
	public float gainExpRate = 1f;
	[Tooltip("玩家受到傷害倍率")]
	public float playerInjuryRate = 1f;
}

public class ModeConfigs : MonoBehaviour
{
	private static ModeConfigs instance;

    public GameMode defaulMode = GameMode.OnlineIO;
	public List<GameModeConfig> configs = new List<GameModeConfig> ();
	/// <summary>
	/// i() returns null until this Awake has run.
	/// </summary>
	void Awake(){
		instance =this;
		GameMode mode;
		var loader = GameObject.FindObjectOfType<GameModeLoadHandler>();
		if(loader!=null){
			mode = loader.load();
		}else{
			mode = defaulMode;
		}
		
		this.config = get(mode);
		Debug.Log("Mode="+mode);
	}
	
	/// <summary>
	/// The first entry with a matching mode wins; no match throws and leaves config unset.
	/// </summary>
	private GameModeConfig get(GameMode m)
    {
		foreach (var item in configs)
        {
            if (item.mode == m)
            {
				return item;
			}
		}
		throw new NullReferenceException("not find mode="+m);
	}

    internal GameModeConfig config
    {
        get;
        private set;
    }

	public static ModeConfigs i(){
		return instance;
	}
}
