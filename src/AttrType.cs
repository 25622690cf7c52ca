/// <summary>
/// The attributes a tank can raise; records and messages keep them by name.
/// </summary>
public enum AttrType
{
    Hp, MoveSpeed, Repair, StunTimeDuration, DamageOverTimeDuration, DamageOverTimeRestoreHitPoint,
    TargetSlowTime, TargetSlowScale, AmplifyDamageTime, AmplifyDamageScale, HomingScanSize, AoeRadius,
    SpreadAngle, ReloadDuration, CoolDown, CritMultiplier, CritChance, AmmoCap, ClipSize, Range,
    Spread, Damage, SpreadContinuou, Def
}
