/*
 * Runs a two-step tutorial once the input scheme is known. A move hint shows first and is removed
 * on the first move; a fire hint appears a second later and is removed on the first shot.
 * InputerSwitcher adds its inputer before raising onInputSwitched, so inputCallbackSeter is set
 * when the hints hook into it.
 */
using UnityEngine;
using System.Collections;
using System;

public class TutorialsManager : MonoBehaviour
{
    InputerSwitcher inputSwitcher;
    public GameObject toLeftObject, toRightObject, clickObject;
    GameObject moveObject, fireObject;
    void Awake()
    {
        inputSwitcher = GetComponentInParent<InputerSwitcher>();
        inputSwitcher.onInputSwitched = onInputSwitched;
    }

    void onInputSwitched(InputerSwitcher.Type t)
    {
        setupUIs(t);
        showMove();
    }

    /// <summary>
    /// The move hint is always toRightObject. The fire hint is toLeftObject for Normal and
    /// clickObject for ShootClick, and the unused object is destroyed.
    /// </summary>
    void setupUIs(InputerSwitcher.Type t)
    {
        moveObject = toRightObject;
        switch (t)
        {
            case InputerSwitcher.Type.Normal:
                Destroy(clickObject);
                fireObject = toLeftObject;
                break;
            case InputerSwitcher.Type.ShootClick:
                Destroy(toLeftObject);
                fireObject = clickObject;
                break;
        }
    }

    private void showMove()
    {
        moveObject.SetActive(true);
        inputSwitcher.inputCallbackSeter.setOnMoveing(onMoving);
    }
    void showFire()
    {
        fireObject.SetActive(true);
        inputSwitcher.inputCallbackSeter.setOnFireing(onFireing);
    }

    /// <summary>
    /// Clearing the callback first makes only the first move count.
    /// </summary>
    private void onMoving()
    {
        inputSwitcher.inputCallbackSeter.setOnMoveing(null);
        Destroy(moveObject);
        StartCoroutine(delayShowFire());
    }

    IEnumerator delayShowFire()
    {
        yield return new WaitForSeconds(1);
        showFire();
    }

    private void onFireing()
    {
        inputSwitcher.inputCallbackSeter.setOnFireing(null);
        Destroy(fireObject);
    }

}
