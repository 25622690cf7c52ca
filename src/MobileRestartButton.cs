/*
 * Shows the restart button once play starts or an exit countdown ends, and hides it while the
 * countdown runs; clicks go to onEscClick.
 */
using UnityEngine;
using UnityEngine.UI;
using TDSTK;

public class MobileRestartButton : MonoBehaviour
{
    Image img;
    public SafetyExitAlert orgAlert;
    SafetyExitAlert alert;
    void Awake()
    {
        img = GetComponent<Image>();
        alert = GetComponentInChildren<SafetyExitAlert>();
        alert.onStartCutdown = onStart;
        alert.onEndCutdown = onEnd;
        img.enabled = false;
    }

    private void onStart()
    {
        img.enabled = false;
    }

    void onEnd()
    {
        img.enabled = true;
    }

    public void onClick()
    {
        GameManager.getInstance().onEscClick();
    }

    /// <summary>
    /// Removes orgAlert and resets the child alert, which then serves as the alert.
    /// </summary>
    void Start()
    {
        GameObject.Destroy(orgAlert.gameObject);
        alert.resetInstance();
        GameManager.getInstance().onStartPlayeCb += () => img.enabled = true;
    }
	
}
