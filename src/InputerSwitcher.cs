/*
 * Picks the mobile input scheme from the local player's current weapon once play starts. It looks
 * up the matching InputSetting, adds MobileInputer or MobileClickShootInputer to this object, and
 * then raises onInputSwitched. The component must be added before the event fires, because
 * listeners reach it through inputCallbackSeter.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using TDSTK;
public class InputerSwitcher : MonoBehaviour
{
    public enum Type :int
    {
        Normal,
        ShootClick
    }
    public InputSetting[] settings;
    internal InputerSwitcher.Type currentType;
    internal InputCallbackSeter inputCallbackSeter;
    internal Action<InputerSwitcher.Type> onInputSwitched = t=>{};
    void Start()
    {
        GameManager.getInstance().onStartPlayeCb += onStartPlayer;
    }

    private void onStartPlayer()
    {
        var weapon = GameManager.getInstance().localPlayer.getCurrentWeapon();
        var setting = get(weapon);
        injectInputer(setting);
        onInputSwitched(setting.type);
    }

    void injectInputer(InputSetting i)
    {
        switch(i.type)
        {
            case Type.Normal:
                var mobileInputer = gameObject.AddComponent<MobileInputer>();
                // Only the Normal scheme uses autoAimRadius.
                mobileInputer.autoAimRadius = i.autoAimRadius;
                inputCallbackSeter = mobileInputer;
                break;
            case Type.ShootClick:
                inputCallbackSeter = gameObject.AddComponent<MobileClickShootInputer>();
                break;
        }
        currentType = i.type;
    }

    /// <summary>
    /// Matches on weaponName, and the first match wins; a weapon that no setting names throws.
    /// </summary>
    private InputSetting get(Weapon w)
    {
        foreach (var item in settings)
        {
            if (w.weaponName.Equals(item.weaponName))
            {
                return item;
            }
        }
        throw new NullReferenceException("not find this weapon="+w.weaponName);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
