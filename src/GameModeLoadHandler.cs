/*
 * Scene component that ModeConfigs.Awake asks for the game mode.
 */
using UnityEngine;
using TDSTK;

public abstract class GameModeLoadHandler : MonoBehaviour{
	public abstract GameMode load();
}
