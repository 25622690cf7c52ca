using UnityEngine;

/// <summary>
/// Tells the web page that hosts the game where the game is.
/// </summary>
public class JsWebglAPI
{
    public static void callOnLoaded()
    {
        Application.ExternalCall("onGameLoaded");
    }

    public static void callOnShowStartPage()
    {
        Application.ExternalCall("onGameShowStartPage");
    }

    public static void callOnStartPlay()
    {
        Application.ExternalCall("onGameStartPlay");
    }
}
