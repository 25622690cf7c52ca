/*
 * Turns per-attribute point counts into weapon-specific modifiers for the player unit. Awake hands
 * the UnitPlayer a set of callbacks, so shot stats, effects, range, spread, shot count and damage
 * taken are adjusted whenever the player invokes them. Each modifier reads getValue, which sums
 * the current weapon's init value, the user-assigned points in _map and externalVal, and then
 * scales that sum by a factor chosen by the weapon's name. Hp, MoveSpeed and Repair are instead
 * written straight onto the player by setOrgValue after load, setData or plus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TDSTK;
using UnityEngine;

public class TBCAttr : MonoBehaviour, WeaponHandler
{
    private UnitPlayer player;
    /// <summary>
    /// Per-weapon starting values, matched to the current weapon by exact name in
    /// getCurrentInitAttr; a weapon with no entry makes that method throw.
    /// </summary>
    public List<WeaponInitAttr> weaponInitAttrs = new List<WeaponInitAttr>();


    /// <summary>
    /// Called by plus before the point is stored, with the type and amount; the default lambda does
    /// nothing, so plus needs no null check.
    /// </summary>
    internal Action<AttrType, int> onAttrPlusCb = (a, i) => { };
    /// <summary>
    /// Extra points from outside this component, added only under ValueFilter.All; the default adds
    /// 0 for every type.
    /// </summary>
    internal Func<AttrType, int> externalVal = (a) => { return 0; };

    private AttrLevelTable attrLevelTable;
    /// <summary>
    /// Stays null until the first weapon switch callback fires; while it is null, getInitValue
    /// returns 0 for every type.
    /// </summary>
    private WeaponInitAttr currentInitAttr;
    /// <summary>
    /// User-assigned points per attribute. load and setData assign the caller's dictionary itself,
    /// so later plus calls change that same dictionary.
    /// </summary>
    Dictionary<AttrType, int> _map = new Dictionary<AttrType, int>();
    /// <summary>
    /// Types in the order plus received them, most recent on top; recoverAttr pops from here to
    /// undo one step at a time.
    /// </summary>
    Stack<AttrType> _attrHistory = new Stack<AttrType>();
    void Awake()
    {
        attrLevelTable = FindObjectOfType<AttrLevelTable>();
        this.player = GetComponent<UnitPlayer>();
        // These hooks are called by the player later, so they must be set before any shot is
        // fired; GetComponent needs UnitPlayer on the same GameObject.
        player.onShootPontFunc = onShootPointCountFunc;
        player.addAttckFunc(getAttckDamage);
        player.onShootAtackFunc = onShootAttack;
        player.onShootSpreadFunc = onShootSpread;
        player.onShootAttackRangeFunc = onShootRange;
        player.weaponHandler = this;
        // Refreshes the weapon's init values on each switch; until one switch has fired, getValue
        // counts 0 init points.
        player.switchWeaponCb += (i) =>
        {
            currentInitAttr = getCurrentInitAttr();
        };

    }
    /// <summary>
    /// All sums init, user and external points; JustUserPlus returns only the points stored in
    /// _map.
    /// </summary>
    public enum ValueFilter
    {
        All, JustUserPlus
    }


    /// <summary>
    /// Restores saved state: the Stack constructor pushes the list in order, so its last element is
    /// the first one recoverAttr undoes. The map is adopted as given, then Hp, MoveSpeed and Repair
    /// are pushed to the player.
    /// </summary>
    public void load(Dictionary<AttrType, int> m, List<AttrType> s)
    {
        _map = m;
        _attrHistory = new Stack<AttrType>(s);
        applyOrg();
    }

    /// <summary>
    /// Returns the live dictionary, so a caller's edits change the stored points directly.
    /// </summary>
    internal Dictionary<AttrType, int> getAttrMap()
    {
        return _map;
    }

    /// <summary>
    /// Replaces the point map but keeps the undo stack, then re-applies the player-facing
    /// attributes.
    /// </summary>
    public void setData(Dictionary<AttrType, int> d)
    {
        this._map = d;
        applyOrg();
    }
    /// <summary>
    /// Re-applies every type in AttrTypeF.orgTypes; setOrgValue acts only on Hp, MoveSpeed and
    /// Repair, so other types listed there have no effect.
    /// </summary>
    internal void applyOrg()
    {
        foreach (var t in AttrTypeF.orgTypes)
        {
            applyOrg(t);
        }
    }
    private void applyOrg(AttrType at)
    {
        setOrgValue(at);
    }
    /// <summary>
    /// Returns the live stack, so a caller's pushes or pops change what recoverAttr will undo.
    /// </summary>
    internal Stack<AttrType> getAttrHistory()
    {
        return _attrHistory;
    }


    /// <summary>
    /// Maps a type to the same player-facing figure that setOrgValue uses; types other than Hp,
    /// MoveSpeed and Repair give 0.
    /// </summary>
    private float calc(AttrType at, int value)
    {
        switch (at)
        {
            case AttrType.Hp:
                return calcHp(value);
            case AttrType.MoveSpeed:
                return calcMoveSpeed(value);
            case AttrType.Repair:
                return calcRepair(value);
            default:
                return 0;
        }
    }


    /// <summary>
    /// Applied to each outgoing attack. Min and max damage each get the same flat Damage bonus, so
    /// the gap between them stays the same. The other stats take their per-weapon bonuses, and
    /// setupEffect is attached as the attack's effect setup callback.
    /// </summary>
    private AttackInstance onShootAttack(AttackInstance a)
    {
        a.aStats.damageMin = getDamageMinMax(a.aStats.damageMin);
        a.aStats.damageMax = getDamageMinMax(a.aStats.damageMax);

        a.aStats.critChance = getCritChance(a.aStats.critChance);

        a.aStats.critMultiplier = getCritMultiplier(a.aStats.critMultiplier);

        a.aStats.aoeRadius = getAoeRadius(a.aStats.aoeRadius);

        a.aStats.homingScanSize = gethomingScanSize(a.aStats.homingScanSize);
        a.effectSetuper = setupEffect;
        return a;
    }

    /// <summary>
    /// Checks the handler type first and the effect name second, and adjusts only the first branch
    /// that matches; an effect that matches no branch is returned unchanged. Each getter also
    /// checks the weapon, so an effect fired from another weapon keeps its values.
    /// </summary>
    private Effect setupEffect(Effect e)
    {
        if (e.customHandler is AmplifyDamageHandler)
        {
            var adh = (AmplifyDamageHandler)e.customHandler;
            e.duration = getAmplifyDamageEffectDuration(e.duration);
            adh.multiply = getAmplifyDamageMultiply(adh.multiply);

        }
        else if (e.customHandler is TargetSlowHandler)
        {
            var tsh = (TargetSlowHandler)e.customHandler;
            tsh.multiply = getTargetSlowMultiply(tsh.multiply);
            e.duration = getTargetSlowTime(e.duration);
        }
        else if (e.name.Equals("Damage Over Time"))
        {
            e.restoreHitPoint = getDamageOverTimeRestoreHitPoint(e.restoreHitPoint);
            e.duration = getDamageOverTimeDuration(e.duration);
        }
        else if (e.name.Equals("Stun_Short"))
        {
            e.duration = getStunTimeDuration(e.duration);
        }
        return e;
    }

    /// <summary>
    /// Shock Cannon only: each point adds 0.01, so 10 points turn a duration of 1.0 into 1.1.
    /// </summary>
    private float getStunTimeDuration(float duration)
    {
        var points = getValue(AttrType.StunTimeDuration);
        float currentWeaponSkill = 0;
        if (getCurrentWeaponName().Equals("Shock Cannon"))
        {
            currentWeaponSkill = points * 0.01f;
        }
        return duration + currentWeaponSkill;
    }

    /// <summary>
    /// Fire Cannon only: 0.3 per point, so 4 points add 1.2 to the duration.
    /// </summary>
    private float getDamageOverTimeDuration(float duration)
    {
        var points = getValue(AttrType.DamageOverTimeDuration);
        float currentWeaponSkill = 0;
        if (getCurrentWeaponName().Equals("Fire Cannon"))
        {
            currentWeaponSkill = points * 0.3f;
        }
        return duration + currentWeaponSkill;
    }

    private float getDamageOverTimeRestoreHitPoint(float restoreHitPoint)
    {
        var points = getValue(AttrType.DamageOverTimeRestoreHitPoint);
        float currentWeaponSkill = 0;
        if (getCurrentWeaponName().Equals("Fire Cannon"))
        {
            currentWeaponSkill = points * 1;
        }
        // This one subtracts: with Fire Cannon each point lowers restoreHitPoint by 1, so 3 points
        // turn 0 into -3.
        return restoreHitPoint - currentWeaponSkill;
    }

    /// <summary>
    /// Freeze Cannon only: 0.03 per point, so 10 points add 0.3 to the slow duration.
    /// </summary>
    private float getTargetSlowTime(float duration)
    {
        var points = getValue(AttrType.TargetSlowTime);
        float currentWeaponSkill = 0;
        if (getCurrentWeaponName().Equals("Freeze Cannon"))
        {
            currentWeaponSkill = points * 0.03f;
        }
        return duration + currentWeaponSkill;
    }

    private float getTargetSlowMultiply(float multiply)
    {
        var points = getValue(AttrType.TargetSlowScale);
        float currentWeaponSkill = 0;
        if (getCurrentWeaponName().Equals("Freeze Cannon"))
        {
            currentWeaponSkill = points * 0.01f;
        }
        // This one subtracts from the multiplier: with Freeze Cannon, 10 points turn 0.5 into 0.4.
        return multiply - currentWeaponSkill;
    }

    /// <summary>
    /// Curse Cannon only: 0.1 per point, so 5 points turn a duration of 2.0 into 2.5.
    /// </summary>
    private float getAmplifyDamageEffectDuration(float orgDuration)
    {
        var points = getValue(AttrType.AmplifyDamageTime);
        float currentWeaponSkill = 0;
        if (getCurrentWeaponName().Equals("Curse Cannon"))
        {
            currentWeaponSkill = points * 0.1f;
        }
        return orgDuration + currentWeaponSkill;
    }

    private float getAmplifyDamageMultiply(float multiply)
    {
        var points = getValue(AttrType.AmplifyDamageScale);
        float currentWeaponSkill = 0;
        if (getCurrentWeaponName().Equals("Curse Cannon"))
        {
            currentWeaponSkill = points * 0.01f;
        }
        // Adds to the multiplier: with Curse Cannon, 20 points turn 1.5 into 1.7.
        return multiply + currentWeaponSkill;
    }

    private float gethomingScanSize(float h)
    {
        var points = getValue(AttrType.HomingScanSize);
        float currentWeaponSkill = 0;
        if (getCurrentWeaponName().Equals("Missile"))
        {
            // Missile gets a flat 5 added to the scan size whatever its point count.
            currentWeaponSkill = 5f;
        }
        return h + currentWeaponSkill;
    }

    /// <summary>
    /// Shock Cannon only: 0.1 per point, so 10 points widen the radius by 1.
    /// </summary>
    private float getAoeRadius(float aoeRadius)
    {
        var points = getValue(AttrType.AoeRadius);
        float currentWeaponSkill = 0;
        if (getCurrentWeaponName().Equals("Shock Cannon"))
        {
            currentWeaponSkill = points * 0.1f;
        }
        return aoeRadius + currentWeaponSkill;
    }

    /// <summary>
    /// Applies to every weapon and grows exponentially: 2^points is added, so 0 points still add 1
    /// and 3 points add 8.
    /// </summary>
    public float getSpreadAngle(float spreadAngle)
    {
        var points = getValue(AttrType.SpreadAngle);
        float currentWeaponSkill = Mathf.Pow(2, points);
        return spreadAngle + currentWeaponSkill;
    }

    /// <summary>
    /// Shortens the reload by a per-weapon step per point; the result is not clamped here. For
    /// example, Missile with 10 points turns 2.0 into 1.5.
    /// </summary>
    public float getReloadDuration(float rd)
    {
        var points = getValue(AttrType.ReloadDuration);
        float currentWeaponSkill = 0;
        if (getCurrentWeaponName().Equals("Missile"))
        {
            currentWeaponSkill = points * 0.05f;
        }
        else if (getCurrentWeaponName().Equals("Snipe Cannon"))
        {
            currentWeaponSkill = points * 0.025f;
        }
        else if (getCurrentWeaponName().Equals("Machine Cannon"))
        {
            currentWeaponSkill = points * 0.05f;
        }
        else if (getCurrentWeaponName().Equals("Beam Laser"))
        {
            currentWeaponSkill = points * 0.025f;
        }
        else if (getCurrentWeaponName().Equals("Fire Cannon"))
        {
            currentWeaponSkill = points * 0.05f;
        }
        return rd - currentWeaponSkill;
    }

    /// <summary>
    /// Machine Cannon takes off 0.01 per point, and Shot, Shock and Snipe Cannon take off 0.025; 8
    /// points on Shot Cannon turn 0.5 into 0.3.
    /// </summary>
    public float getCoolDown(float cd)
    {
        var points = getValue(AttrType.CoolDown);
        float currentWeaponSkill = 0;
        if (getCurrentWeaponName().Equals("Machine Cannon"))
        {
            currentWeaponSkill = points * 0.01f;
        }
        else if (getCurrentWeaponName().Equals("Shot Cannon"))
        {
            currentWeaponSkill = points * 0.025f;
        }
        else if (getCurrentWeaponName().Equals("Shock Cannon"))
        {
            currentWeaponSkill = points * 0.025f;
        }
        else if (getCurrentWeaponName().Equals("Snipe Cannon"))
        {
            currentWeaponSkill = points * 0.025f;
        }
        return cd - currentWeaponSkill;
    }

    /// <summary>
    /// Most listed weapons add 0.045 per point, Shot Cannon adds 0.06 and Missile 0.02; Fire Cannon
    /// has no branch and gets nothing.
    /// </summary>
    private float getCritMultiplier(float critMultiplier)
    {
        var points = getValue(AttrType.CritMultiplier);
        float currentWeaponSkill = 0;
        if (getCurrentWeaponName().Equals("Machine Cannon"))
        {
            currentWeaponSkill = points * 0.045f;
        }
        else if (getCurrentWeaponName().Equals("Shot Cannon"))
        {
            currentWeaponSkill = points * 0.06f;
        }
        else if (getCurrentWeaponName().Equals("Missile"))
        {
            currentWeaponSkill = points * 0.02f;
        }
        else if (getCurrentWeaponName().Equals("Snipe Cannon"))
        {
            currentWeaponSkill = points * 0.045f;
        }
        else if (getCurrentWeaponName().Equals("Shock Cannon"))
        {
            currentWeaponSkill = points * 0.045f;
        }
        else if (getCurrentWeaponName().Equals("Freeze Cannon"))
        {
            currentWeaponSkill = points * 0.045f;
        }
        else if (getCurrentWeaponName().Equals("Beam Laser"))
        {
            currentWeaponSkill = points * 0.045f;
        }
        else if (getCurrentWeaponName().Equals("Curse Cannon"))
        {
            currentWeaponSkill = points * 0.045f;
        }
        return critMultiplier + currentWeaponSkill;

    }

    /// <summary>
    /// Listed weapons add 0.005 per point and Shot Cannon adds 0.006, so 20 points on Machine
    /// Cannon add 0.1; Fire Cannon gets nothing.
    /// </summary>
    private float getCritChance(float critChance)
    {
        var points = getValue(AttrType.CritChance);
        float currentWeaponSkill = 0;
        if (getCurrentWeaponName().Equals("Machine Cannon"))
        {
            currentWeaponSkill = points * 0.005f;
        }
        else if (getCurrentWeaponName().Equals("Shot Cannon"))
        {
            currentWeaponSkill = points * 0.006f;
        }
        else if (getCurrentWeaponName().Equals("Missile"))
        {
            currentWeaponSkill = points * 0.005f;
        }
        else if (getCurrentWeaponName().Equals("Snipe Cannon"))
        {
            currentWeaponSkill = points * 0.005f;
        }
        else if (getCurrentWeaponName().Equals("Shock Cannon"))
        {
            currentWeaponSkill = points * 0.005f;
        }
        else if (getCurrentWeaponName().Equals("Freeze Cannon"))
        {
            currentWeaponSkill = points * 0.005f;
        }
        else if (getCurrentWeaponName().Equals("Beam Laser"))
        {
            currentWeaponSkill = points * 0.005f;
        }
        else if (getCurrentWeaponName().Equals("Curse Cannon"))
        {
            currentWeaponSkill = points * 0.005f;
        }
        return critChance + currentWeaponSkill;
    }

    /// <summary>
    /// Integer bonus: 2 per point on Snipe Cannon and 10 on Beam Laser, so 3 points add 30 to Beam
    /// Laser's cap.
    /// </summary>
    public int getAmmoCap(int ac)
    {
        var points = getValue(AttrType.AmmoCap);
        int currentWeaponSkill = 0;
        if (getCurrentWeaponName().Equals("Snipe Cannon"))
        {
            currentWeaponSkill = points * 2;
        }
        else if (getCurrentWeaponName().Equals("Beam Laser"))
        {
            currentWeaponSkill = points * 10;
        }
        return ac + currentWeaponSkill;
    }

    /// <summary>
    /// One extra round per point on Machine, Shot and Fire Cannon and on Beam Laser; other weapons
    /// keep their clip size.
    /// </summary>
    public int getClipSize(int cs)
    {
        var points = getValue(AttrType.ClipSize);
        int currentWeaponSkill = 0;
        if (getCurrentWeaponName().Equals("Machine Cannon"))
        {
            currentWeaponSkill = points * 1;
        }
        else if (getCurrentWeaponName().Equals("Shot Cannon"))
        {
            currentWeaponSkill = points * 1;
        }
        else if (getCurrentWeaponName().Equals("Fire Cannon"))
        {
            currentWeaponSkill = points * 1;
        }
        else if (getCurrentWeaponName().Equals("Beam Laser"))
        {
            currentWeaponSkill = points * 1;
        }
        return cs + currentWeaponSkill;
    }

    /// <summary>
    /// All nine named weapons are covered: 0.1 per point for most, 0.2 for Snipe Cannon and 0.05
    /// for Beam Laser.
    /// </summary>
    private float onShootRange(float orgRange)
    {
        var points = getValue(AttrType.Range);
        float currentWeaponSkill = 0;
        if (getCurrentWeaponName().Equals("Machine Cannon"))
        {
            currentWeaponSkill = points * 0.1f;
        }
        else if (getCurrentWeaponName().Equals("Shot Cannon"))
        {
            currentWeaponSkill = points * 0.1f;
        }
        else if (getCurrentWeaponName().Equals("Missile"))
        {
            currentWeaponSkill = points * 0.1f;
        }
        else if (getCurrentWeaponName().Equals("Snipe Cannon"))
        {
            currentWeaponSkill = points * 0.2f;
        }
        else if (getCurrentWeaponName().Equals("Shock Cannon"))
        {
            currentWeaponSkill = points * 0.1f;
        }
        else if (getCurrentWeaponName().Equals("Fire Cannon"))
        {
            currentWeaponSkill = points * 0.1f;
        }
        else if (getCurrentWeaponName().Equals("Beam Laser"))
        {
            currentWeaponSkill = points * 0.05f;
        }
        else if (getCurrentWeaponName().Equals("Curse Cannon"))
        {
            currentWeaponSkill = points * 0.1f;
        }
        else if (getCurrentWeaponName().Equals("Freeze Cannon"))
        {
            currentWeaponSkill = points * 0.1f;
        }
        return orgRange + currentWeaponSkill;
    }

    /// <summary>
    /// Freeze Cannon only: 2 extra per point, so 3 points add 6 to the spread count.
    /// </summary>
    private int onShootSpread(int orgS)
    {
        var points = getValue(AttrType.Spread);
        int currentWeaponSkill = 0;
        if (getCurrentWeaponName().Equals("Freeze Cannon"))
        {
            currentWeaponSkill = points * 2;
        }
        return orgS + currentWeaponSkill;
    }

    /// <summary>
    /// Called once for min and once for max with the same bonus. Fire Cannon has no branch, so its
    /// damage is left unchanged.
    /// </summary>
    private float getDamageMinMax(float damageMinOrMax)
    {
        var points = getValue(AttrType.Damage);
        float currentWeaponSkill = 0;
        if (getCurrentWeaponName().Equals("Machine Cannon"))
        {
            currentWeaponSkill = points * 1;
        }
        else if (getCurrentWeaponName().Equals("Shot Cannon"))
        {
            currentWeaponSkill = points * 3;
        }
        else if (getCurrentWeaponName().Equals("Missile"))
        {
            var spreadValue = getValue(AttrType.SpreadContinuou) + 1;
            // n is SpreadContinuou points plus 1, and the rate is (0.5n + 1) / n. With 0 points, n
            // = 1 and the rate is 1.5; with 2 points, n = 3 and the rate is 2.5 / 3 ≈ 0.83. The
            // rate drops toward 0.5 as n grows, so 4 Damage points add 12 with no spread points.
            var firstSecondRate = (0.5f * spreadValue + 1) / spreadValue;
            currentWeaponSkill = points * 2 * firstSecondRate;
        }
        else if (getCurrentWeaponName().Equals("Snipe Cannon"))
        {
            currentWeaponSkill = points * 10;
        }
        else if (getCurrentWeaponName().Equals("Shock Cannon"))
        {
            currentWeaponSkill = points * 2;
        }
        else if (getCurrentWeaponName().Equals("Freeze Cannon"))
        {
            currentWeaponSkill = points * 5;
        }
        else if (getCurrentWeaponName().Equals("Beam Laser"))
        {
            currentWeaponSkill = points * 1;
        }
        else if (getCurrentWeaponName().Equals("Curse Cannon"))
        {
            currentWeaponSkill = points * 1;
        }
        
        return damageMinOrMax + currentWeaponSkill;
    }

    /// <summary>
    /// Each listed weapon uses 1 per point, so the regen rate equals the Repair value; a weapon
    /// name not listed gives 0.
    /// </summary>
    private float calcRepair(int value)
    {
        float currentWeaponSkill = 0;
        if (getCurrentWeaponName().Equals("Machine Cannon"))
        {
            currentWeaponSkill = value * 1;
        }
        else if (getCurrentWeaponName().Equals("Shot Cannon"))
        {
            currentWeaponSkill = value * 1;
        }
        else if (getCurrentWeaponName().Equals("Missile"))
        {
            currentWeaponSkill = value * 1;
        }
        else if (getCurrentWeaponName().Equals("Snipe Cannon"))
        {
            currentWeaponSkill = value * 1;
        }
        else if (getCurrentWeaponName().Equals("Shock Cannon"))
        {
            currentWeaponSkill = value * 1;
        }
        else if (getCurrentWeaponName().Equals("Freeze Cannon"))
        {
            currentWeaponSkill = value * 1;
        }
        else if (getCurrentWeaponName().Equals("Fire Cannon"))
        {
            currentWeaponSkill = value * 1;
        }
        else if (getCurrentWeaponName().Equals("Beam Laser"))
        {
            currentWeaponSkill = value * 1;
        }
        else if (getCurrentWeaponName().Equals("Curse Cannon"))
        {
            currentWeaponSkill = value * 1;
        }
        return currentWeaponSkill;
    }

    /// <summary>
    /// Missile only. With 10 points, r = 160, so a random draw from 0 to 160 divided by 100 and
    /// floored gives s of 0 or 1. The shot count becomes i - 3 + s, so 0 points always give 3 fewer
    /// than i.
    /// </summary>
    private int onShootPointCountFunc(int i)
    {
        var points = getValue(AttrType.SpreadContinuou);
        if (getCurrentWeaponName().Equals("Missile"))
        {
            float r = points * 16;
            int s = (int)Mathf.Floor(UnityEngine.Random.Range(0, r) / 100f);
            return i - 3 + s;
        }
        return i;

    }

    /// <summary>
    /// Scales damage taken by 1 - 0.015 per Def point, then by the mode's playerInjuryRate, so 20
    /// Def gives a factor of 0.7. Snipe Cannon has no branch, keeps the factor 1, and is not
    /// protected by Def.
    /// </summary>
    private float getAttckDamage(AttackInstance a, float orgDamage, float hitpoint)
    {
        int def = getValue(AttrType.Def);
        float currentWeaponSkill = 1;
        if (getCurrentWeaponName().Equals("Machine Cannon"))// 机炮
        {
            currentWeaponSkill = 1 - def * 0.015f;
        }
        else if (getCurrentWeaponName().Equals("Shot Cannon"))// 枪炮
        {
            currentWeaponSkill = 1 - def * 0.015f;
        }
        else if (getCurrentWeaponName().Equals("Missile")) // 火箭
        {
            currentWeaponSkill = 1 - def * 0.015f;
        }
        else if (getCurrentWeaponName().Equals("Shock Cannon")) // 电激炮
        {
            currentWeaponSkill = 1 - def * 0.015f;
        }
        else if (getCurrentWeaponName().Equals("Freeze Cannon")) // 制冷炮
        {
            currentWeaponSkill = 1 - def * 0.015f;
        }
        else if (getCurrentWeaponName().Equals("Fire Cannon"))// 火炎炮
        {
            currentWeaponSkill = 1 - def * 0.015f;
        }
        else if (getCurrentWeaponName().Equals("Beam Laser")) // 射线激光
        {
            currentWeaponSkill = 1 - def * 0.015f;
        }
        else if (getCurrentWeaponName().Equals("Curse Cannon"))
        {
            currentWeaponSkill = 1 - def * 0.015f;
        }
        return orgDamage * currentWeaponSkill * ModeConfigs.i().config.playerInjuryRate;
    }

    /// <summary>
    /// Def slows movement, but points/20 is integer division, so it counts only in whole steps
    /// of 20 points; 25 points take off 1. Snipe Cannon ignores Def.
    /// </summary>
    private float calcMoveSpeed(int value)
    {
        // value * 0.1 sets the base speed; for example, 50 MoveSpeed points with 40 Def give 5 - 2
        // = 3.
        var points = getValue(AttrType.Def);
        float currentWeaponSkill = 0;
        if (getCurrentWeaponName().Equals("Machine Cannon"))
        {
            currentWeaponSkill = value * 0.1f - points / 20;
        }
        else if (getCurrentWeaponName().Equals("Shot Cannon"))
        {
            currentWeaponSkill = value * 0.1f - points / 20;
        }
        else if (getCurrentWeaponName().Equals("Missile"))
        {
            currentWeaponSkill = value * 0.1f - points / 20;
        }
        else if (getCurrentWeaponName().Equals("Snipe Cannon"))
        {
            currentWeaponSkill = value * 0.1f;
        }
        else if (getCurrentWeaponName().Equals("Shock Cannon"))
        {
            currentWeaponSkill = value * 0.1f - points / 20;
        }
        else if (getCurrentWeaponName().Equals("Freeze Cannon"))
        {
            currentWeaponSkill = value * 0.1f - points / 20;
        }
        else if (getCurrentWeaponName().Equals("Fire Cannon"))
        {
            currentWeaponSkill = value * 0.1f - points / 20;
        }
        else if (getCurrentWeaponName().Equals("Beam Laser"))
        {
            currentWeaponSkill = value * 0.1f - points / 20;
        }
        else if (getCurrentWeaponName().Equals("Curse Cannon"))
        {
            currentWeaponSkill = value * 0.1f - points / 20;
        }
        return currentWeaponSkill;
    }

    /// <summary>
    /// Hp points times a per-weapon factor from 20 (Snipe Cannon) to 70; a weapon name not listed
    /// gives 0 max hit points.
    /// </summary>
    private float calcHp(int value)
    {
        float currentWeaponSkill = 0;
        if (getCurrentWeaponName().Equals("Machine Cannon"))
        {
            currentWeaponSkill = value * 60;
        }
        else if (getCurrentWeaponName().Equals("Shot Cannon"))
        {
            currentWeaponSkill = value * 70;
        }
        else if (getCurrentWeaponName().Equals("Missile"))// 导弹
        {
            currentWeaponSkill = value * 40;
        }
        else if (getCurrentWeaponName().Equals("Snipe Cannon"))
        {
            currentWeaponSkill = value * 20;
        }
        else if (getCurrentWeaponName().Equals("Shock Cannon"))
        {
            currentWeaponSkill = value * 60;
        }
        else if (getCurrentWeaponName().Equals("Freeze Cannon"))
        {
            currentWeaponSkill = value * 70;
        }
        else if (getCurrentWeaponName().Equals("Fire Cannon"))
        {
            currentWeaponSkill = value * 70;
        }
        else if (getCurrentWeaponName().Equals("Beam Laser"))
        {
            currentWeaponSkill = value * 60;
        }
        else if (getCurrentWeaponName().Equals("Curse Cannon"))
        {
            currentWeaponSkill = value * 70;
        }

        return currentWeaponSkill;
    }

    /// <summary>
    /// Each modifier may call this several times, because the else-if chain re-evaluates it at each
    /// test; string.Equals matches exactly and is case-sensitive.
    /// </summary>
    private string getCurrentWeaponName()
    {
        return this.player.getCurrentWeapon().weaponName;
    }

    /// <summary>
    /// A filter value other than the two handled gives 0.
    /// </summary>
    public int getValue(AttrType at, ValueFilter vf = ValueFilter.All)
    {
        int val = 0;
        if (vf == ValueFilter.All)
        {
            val += getInitValue(at);
            val += _map.ContainsKey(at) ? _map[at] : 0;
            val += externalVal(at);
        }
        else if (vf == ValueFilter.JustUserPlus)
        {
            val += _map.ContainsKey(at) ? _map[at] : 0;
        }

        return val;
    }

    /// <summary>
    /// Sums only the user-assigned points in _map, leaving out init and external values; an empty
    /// map gives 0.
    /// </summary>
    public int getTotalPoint()
    {
        int p = 0;
        foreach (int i in _map.Values)
        {
            p += i;
        }
        return p;
    }

    /// <summary>
    /// The callback runs before the point is stored, so it sees the old total. Each call pushes
    /// exactly one history entry, whatever v is.
    /// </summary>
    public void plus(AttrType type, int v)
    {
        onAttrPlusCb(type, v);

        _attrHistory.Push(type);
        if (_map.ContainsKey(type))
        {
            _map[type] += v;
        }
        else
        {
            _map[type] = v;
        }
        applyOrg(type);
        // calcMoveSpeed subtracts Def in whole steps of 20, so a Def change has to re-apply
        // MoveSpeed as well.
        if (type == AttrType.Def)
            applyOrg(AttrType.MoveSpeed);

    }
    /// <summary>
    /// Covers only types already stored in _map whose AttrTypeF entry reports isSync, and holds
    /// just their user points.
    /// </summary>
    public Dictionary<AttrType, int> genPostMap()
    {
        Dictionary<AttrType, int> pm = new Dictionary<AttrType, int>();
        foreach (var at in this._map.Keys)
        {
            var atf = AttrTypeF.i(at);
            if (atf.isSync())
            {
                pm.Add(at, this.getValue(at, ValueFilter.JustUserPlus));
            }
        }
        return pm;
    }

    /// <summary>
    /// Undoes the most recent point by decrementing its type. If that drops below 0, the entry is
    /// set to 0 and the next history entry is undone instead, recursing until a decrement stays
    /// non-negative. Stack.Pop throws InvalidOperationException once the history is empty.
    /// </summary>
    internal void recoverAttr()
    {
        var type = _attrHistory.Pop();
        _map[type]--;
        if (_map[type] < 0)
        {
            _map[type] = 0;
            recoverAttr();
        }

    }
    /// <summary>
    /// The first entry whose name equals the weapon name wins, and its value list is copied into
    /// its map before it is returned. If nothing matches, the exception is thrown from inside the
    /// weapon switch callback.
    /// </summary>
    private WeaponInitAttr getCurrentInitAttr()
    {
        var wName = player.getCurrentWeapon().weaponName;
        foreach (var w in weaponInitAttrs)
        {
            if (wName.Equals(w.name))
            {
                injectAttrMap(w);
                return w;
            }
        }
        throw new Exception("it`s not find init attr by weapon =" + wName);
    }

    /// <summary>
    /// Removes a key before adding it, so a later list entry with the same type overwrites an
    /// earlier one instead of making Add throw on the duplicate key.
    /// </summary>
    private void injectAttrMap(WeaponInitAttr a)
    {
        foreach (var av in a.vlues)
        {
            if (a.map.ContainsKey(av.type))
            {
                a.map.Remove(av.type);
            }
            a.map.Add(av.type, av.value);
        }
    }

    /// <summary>
    /// Uses the full value, including init and external points; types other than Hp, MoveSpeed and
    /// Repair are ignored.
    /// </summary>
    private void setOrgValue(AttrType at)
    {
        var value = getValue(at);
        switch (at)
        {
            case AttrType.Hp:
                {
                    player.setHitPointFull(calcHp(value));
                    break;
                }
            case AttrType.MoveSpeed:
                {
                    player.moveSpeed = calcMoveSpeed(value);
                    break;
                }
            case AttrType.Repair:
                player.hpRegenRate = calcRepair(value);
                break;
        }
    }

    /// <summary>
    /// Max hit points for the current total Hp value and weapon, the same figure that setOrgValue
    /// passes to setHitPointFull.
    /// </summary>
    public float calcHp()
    {
        var hpV = getValue(AttrType.Hp);
        return calcHp(hpV);
    }

    private int getInitValue(AttrType at)
    {
        // Any exception while reading the init map is logged and treated as 0, so it never reaches
        // the modifiers.
        try
        {
            if (currentInitAttr != null)
                return currentInitAttr.map.ContainsKey(at) ? currentInitAttr.map[at] : 0;
            else
                return 0;
        }
        catch (System.Exception e)
        {
            Debug.Log("getInitValue=" + e);
            return 0;
        }
    }
}
