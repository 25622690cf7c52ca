using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks a yes/no question; each button moves the dialog out and answers the last caller.
/// </summary>
public class YesNoDialog : MonoBehaviour
{
    GAui gaui;
    public Text title;
    public Text message;

    Action<bool> listener = b => { };

    private void Awake()
    {
        this.gaui = GetComponent<GAui>();
    }

    public void show(string title, string message, Action<bool> listener)
    {
        this.title.text = title;
        this.message.text = message;
        this.listener = listener;
        this.gaui.MoveIn(GUIAnimSystem.eGUIMove.Self);
    }

    public void onYesClick()
    {
        answer(true);
    }

    public void onNoClick()
    {
        answer(false);
    }

    void answer(bool b)
    {
        this.gaui.MoveOut(GUIAnimSystem.eGUIMove.Self);
        this.listener(b);
    }
}
