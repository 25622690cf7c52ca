/*
 * Shows and hides this menu and its child elements through the GAui that Awake finds.
 */
using UnityEngine;

public class StartMenu : MonoBehaviour
{
    GAui gaui;

    void Awake()
    {
        this.gaui = GetComponent<GAui>();
    }

    internal void show()
    {
        this.gaui.MoveIn(GUIAnimSystem.eGUIMove.SelfAndChildren);
    }

    internal void close()
    {
        this.gaui.MoveOut(GUIAnimSystem.eGUIMove.SelfAndChildren);
    }
}
