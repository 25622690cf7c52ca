// Rules of a tank's attributes on the scene's own player: TBCAttr's per-weapon bonuses, Def, spread,
// move speed and undo; AttrLevelTable.listBy; GlobalMethod.reasonAttrMax; PlusAttrDto's bundle.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using RFNEet;
using TDSTK;
using Xunit;
using static AttrType;

public class RulesAttr : RulesBase
{
    readonly UnitPlayer up;
    readonly TBCAttr attr;

    public RulesAttr()
    {
        load();
        up = GameManager.getInstance().localPlayer;
        attr = up.GetComponent<TBCAttr>();
    }

    // Takes the weapon and loads these user points, as a loaded tank record does.
    void arm(string weapon, params (AttrType t, int v)[] points)
    {
        up.SwitchWeapon(up.weaponList.FindIndex(w => w.weaponName == weapon));
        attr.load(points.ToDictionary(p => p.t, p => p.v), new List<AttrType>());
    }

    static AttackInstance shot() => new AttackInstance { aStats = new AttackStats { damageMin = 5, damageMax = 8 } };

    // Each weapon's factor per point of Damage (on both ends), Range, CoolDown and Hp.
    [Theory]
    [InlineData("Machine Cannon", 1, 0.1f, 0.01f, 60)]
    [InlineData("Shot Cannon", 3, 0.1f, 0.025f, 70)]
    [InlineData("Snipe Cannon", 10, 0.2f, 0.025f, 20)]
    [InlineData("Freeze Cannon", 5, 0.1f, 0, 70)]
    [InlineData("Fire Cannon", 0, 0.1f, 0, 70)]
    public void Bonuses_follow_the_weapon(string weapon, float damage, float range, float cooldown, int hp)
    {
        arm(weapon, (Damage, 10), (Range, 10), (CoolDown, 10), (Hp, 2));
        var a = up.onShootAtackFunc(shot());
        Assert.Equal(5 + 10 * damage, a.aStats.damageMin, 3);
        Assert.Equal(8 + 10 * damage, a.aStats.damageMax, 3);
        Assert.Equal(20 + 10 * range, up.onShootAttackRangeFunc(20), 3);
        Assert.Equal(1 - 10 * cooldown, attr.getCoolDown(1), 3);
        // Full hit points: the weapon's start points plus the user's, times the factor.
        int start = attr.weaponInitAttrs.First(w => w.name == weapon).vlues.First(v => v.type == Hp).value;
        Assert.Equal((start + 2) * hp, up.hitPointFull, 3);
    }

    // Missile: damage per missile falls with SpreadContinuou (rate 1.5 at 0 points, 1.0 at 1), and
    // a Missile shot has 3 points fewer than the weapon's count (no extra at 0 points).
    [Fact]
    public void Missile_rate_and_shot_points()
    {
        arm("Missile", (Damage, 10));
        Assert.Equal(5 + 30, up.onShootAtackFunc(shot()).aStats.damageMin, 3);
        Assert.Equal(1, up.onShootPontFunc(4));
        arm("Missile", (Damage, 10), (SpreadContinuou, 1));
        Assert.Equal(5 + 20, up.onShootAtackFunc(shot()).aStats.damageMin, 3);
        arm("Machine Cannon");
        Assert.Equal(4, up.onShootPontFunc(4));
    }

    // A hit's effect is tuned by the shooting weapon's own effect points only (10 points each).
    [Theory]
    [InlineData("Shock Cannon", 1, 1.1f, 0)]          // stun +0.01 s a point
    [InlineData("Fire Cannon", 2, 6, -15)]            // burn +0.3 s and 1 more damage a second a point
    [InlineData("Freeze Cannon", 3, 2.3f, 0.5f)]      // slow +0.03 s, multiplier -0.01 a point
    [InlineData("Curse Cannon", 4, 4, 1.4f)]          // curse +0.1 s, multiplier +0.01 a point
    [InlineData("Machine Cannon", 3, 2, 0.6f)]        // another weapon's effect stays as it is
    public void Effects_are_tuned_by_their_weapon(string weapon, int effect, float duration, float value)
    {
        arm(weapon, (StunTimeDuration, 10), (DamageOverTimeDuration, 10), (DamageOverTimeRestoreHitPoint, 10),
            (TargetSlowTime, 10), (TargetSlowScale, 10), (AmplifyDamageTime, 10), (AmplifyDamageScale, 10));
        var e = up.onShootAtackFunc(shot()).effectSetuper(EffectDB.CloneItem(EffectDB.GetEffectIndex(effect)));
        Assert.Equal(duration, e.duration, 3);
        var v = e.customHandler is TargetSlowHandler s ? s.multiply : e.customHandler is AmplifyDamageHandler a ? a.multiply : e.restoreHitPoint;
        Assert.Equal(value, v, 3);
    }

    // Damage taken: 1.5% less a Def point (20 points: 0.7), times the mode's injury rate.
    [Fact]
    public void Def_and_injury_rate_scale_damage_taken()
    {
        arm("Machine Cannon", (Def, 20));
        ModeConfigs.i().config.playerInjuryRate = 0.5f;
        float before = up.hitPoint;
        up.ApplyAttack(new AttackInstance { aStats = new AttackStats { damageMin = 100, damageMax = 100 } });
        Assert.Equal(35, before - up.hitPoint, 3);
    }

    // Spread angle grows by 2^points on every weapon; bullet spread by 2 a point on Freeze Cannon only.
    [Fact]
    public void Spread_rules()
    {
        arm("Shot Cannon", (Spread, 2));
        Assert.Equal(8 + 1, attr.getSpreadAngle(8), 3);
        Assert.Equal(5, up.onShootSpreadFunc(5));
        arm("Freeze Cannon", (SpreadAngle, 3), (Spread, 2));
        Assert.Equal(6 + 8, attr.getSpreadAngle(6), 3);
        Assert.Equal(1 + 4, up.onShootSpreadFunc(1));
    }

    // Move speed: MoveSpeed points x 0.1 less Def/20 in whole steps, redone when Def rises; Snipe
    // Cannon ignores Def.
    [Fact]
    public void Move_speed_from_points_and_def()
    {
        arm("Machine Cannon", (MoveSpeed, 4), (Def, 19));
        float start = attr.getValue(MoveSpeed) * 0.1f;
        Assert.Equal(start, up.moveSpeed, 3);
        attr.plus(Def, 1);
        Assert.Equal(start - 1, up.moveSpeed, 3);
        up.SwitchWeapon(up.weaponList.FindIndex(w => w.weaponName == "Snipe Cannon"));
        attr.applyOrg();
        Assert.Equal(attr.getValue(MoveSpeed) * 0.1f, up.moveSpeed, 3);
    }

    // Undo pops the newest entry (the last of a loaded list) and takes a point off in the caller's
    // own map; an entry already at 0 passes the undo to the next one. plus pushes one entry.
    [Fact]
    public void Undo_takes_back_the_newest_point()
    {
        var map = new Dictionary<AttrType, int> { [Damage] = 1, [Range] = 0, [CoolDown] = 1 };
        attr.load(map, new List<AttrType> { CoolDown, Damage, Range });
        attr.recoverAttr();
        Assert.Equal((0, 0, 1), (map[Damage], map[Range], map[CoolDown]));
        attr.plus(Range, 1);
        attr.recoverAttr();
        Assert.Equal((0, 1), (map[Range], map[CoolDown]));
        attr.recoverAttr();
        Assert.Equal(0, map[CoolDown]);
    }

    // listBy offers a type while its points are below max and below (level + shift) / period.
    [Theory]
    [InlineData(2, 5, true)]   // the example: level 5, shift 1, period 2 allow 3
    [InlineData(3, 5, false)]  // allowance used up
    [InlineData(4, 9, false)]  // max reached
    public void ListBy_level_shift_period_max(int points, int level, bool listed)
    {
        var table = AttrLevelTable.getInstance();
        var c = table.getAttrConfig(up.weaponList[0].ID, Damage);
        (c.max, c.shift, c.period) = (4, 1, 2);
        arm(up.weaponList[0].weaponName, (Damage, points));
        Assert.Equal(listed, table.listBy(up.weaponList[0], level, attr).Contains(Damage));
    }

    // A tank's points are sound when each lies within 0..max (max 10 in the scene).
    [Theory]
    [InlineData(10, true)]
    [InlineData(11, false)]
    [InlineData(-1, false)]
    public void ReasonAttrMax(int points, bool sound)
    {
        Assert.Equal(sound, GlobalMethod.reasonAttrMax(0, new Dictionary<AttrType, int> { [Hp] = 0, [Damage] = points }));
    }

    // A PlusAttr message carries one change, read back from its text; two changes are refused.
    [Fact]
    public void PlusAttr_bundle()
    {
        var got = new RemoteData { source = JsonConvert.SerializeObject(new PlusAttrDto(Range, 3)) }.to<PlusAttrDto>().getBundle();
        Assert.Equal((Range, 3), (got.type, got.value));
        var two = new PlusAttrDto(Range, 3);
        two.plus[Damage] = 1;
        Assert.ThrowsAny<System.Exception>(() => two.getBundle());
    }
}
