/*
 * Moves all child GAui elements in when the DialogManager shows its UI. On close it moves them out
 * and destroys the menu a second later.
 */
using UnityEngine;
using System.Collections;

public class MobileStartMenu : MonoBehaviour
{
     DialogManager dm;
     GAui[] gauis;
     void Awake()
    {
        this.gauis =GetComponentsInChildren<GAui>();
        dm = FindObjectOfType<DialogManager>();
        dm.onUIShow = onShowUi;
        dm.onUIClose = onCloseUi;
    }

    private void onShowUi()
    {
        foreach (var item in gauis)
        {
            item.MoveIn();
        }
    }

    private void onCloseUi()
    {
        foreach (var item in gauis)
        {
            item.MoveOut();
        }
        StartCoroutine(delayDestory());
    }
    /// <summary>
    /// The wait lets MoveOut run before the object is removed.
    /// </summary>
    IEnumerator delayDestory()
    {
        yield return new WaitForSeconds(1);
        Destroy(this.gameObject);
    }
}
