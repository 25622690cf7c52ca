/*
 * Tracks whether the player may exit safely. Every hit on the toolkit player restarts a countdown
 * drawn as the fill of this Image, and isSafe becomes true once the fill reaches zero. A static
 * instance, set in Awake or through resetInstance, lets other code query it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TDSTK;
using UnityEngine;
using UnityEngine.UI;

public class SafetyExitAlert : MonoBehaviour
{

    private static SafetyExitAlert instance = null;
    public float cutdownTime = 10;

    public Action onStartCutdown = () => { };
    public Action onEndCutdown = () => { };

    Image img;

    //防止重复调用取消之前的 
    IEnumerator currentTask;

    internal void resetInstance()
    {
        instance = this;
    }

    void Awake()
    {
        instance = this;
        this.img = GetComponent<Image>();
        this.img.fillAmount = 0;
    }

    void Start()
    {
        GameControl.GetPlayer().addAttckFunc(this.onAttackFunc);
    }

    float onAttackFunc(AttackInstance a, float damage, float hitPoint)
    {
        if (currentTask != null)
        {
            StopCoroutine(currentTask);
        }
        currentTask = this.runCutdown();
        this.onStartCutdown();
        StartCoroutine(currentTask);
        return damage;
    }

    IEnumerator runCutdown()
    {
        this.img.fillAmount = 1;

        var stepGap = 0.2f;
        var cutNum = this.cutdownTime / stepGap;

        // Each 0.2 s step removes 1/(cutdownTime/0.2) of the fill, so cutdownTime 10 gives 50
        // steps of 0.02. A restart fires onStartCutdown again, while the stopped run never reaches
        // onEndCutdown.
        var cutValue = 1 / cutNum;
        while (this.img.fillAmount > 0)
        {
            yield return new WaitForSeconds(stepGap);
            this.img.fillAmount -= cutValue;
        }
        this.onEndCutdown();
    }

    public static SafetyExitAlert getInstance()
    {
        return instance;
    }

    internal bool isSafe()
    {
        return this.img.fillAmount <= 0;
    }
}
