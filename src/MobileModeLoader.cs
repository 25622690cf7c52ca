/*
 * Saves the chosen game mode in PlayerPrefs and restarts the scene so ModeConfigs loads it; an
 * unset key reads as mode 0.
 */
using UnityEngine;
using TDSTK;

public class MobileModeLoader : GameModeLoadHandler{
	static readonly string KEY_MOBILE_MODE = "KEY_MOBILE_MODE";

    public override GameMode load()
    {
        return getMode();
    }

    public GameMode getMode()
    {
        return (GameMode)PlayerPrefs.GetInt(KEY_MOBILE_MODE, 0);
    }
    public void setMode(GameMode m)
    {
        PlayerPrefs.SetInt(KEY_MOBILE_MODE,(int)m);
    }

    internal void changeMode(GameMode m)
    {
        setMode(m);
        GameControl.RestartScene();
    }
}
