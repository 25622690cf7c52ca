using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Toast : MonoBehaviour {

    GAui anim;
    Text text;

    void Awake() {
        anim = GetComponent<GAui>();
        text = GetComponentInChildren<Text>();
    }

    public void show(string t) {
        text.text = t;
        anim.MoveIn(GUIAnimSystem.eGUIMove.Self);
        // A close still pending from an earlier toast would hide this one early.
        StopAllCoroutines();
        StartCoroutine(delayClose());
    }

    /// <summary>
    /// Each show restarts this timer, so the toast closes one second after the latest message.
    /// </summary>
    IEnumerator delayClose() {
        yield return new WaitForSeconds(1f);
        anim.MoveOut(GUIAnimSystem.eGUIMove.Self);
    }
}
