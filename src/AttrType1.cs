/// <summary>
/// Version-1 attribute keys of TankRecord1. The upgrade drops them, but a stored version-1
/// record still has to parse, so they keep AttrType's names.
/// </summary>
public enum AttrType1
{
    Hp, MoveSpeed, Repair, StunTimeDuration, DamageOverTimeDuration, DamageOverTimeRestoreHitPoint,
    TargetSlowTime, TargetSlowScale, AmplifyDamageTime, AmplifyDamageScale, HomingScanSize, AoeRadius,
    SpreadAngle, ReloadDuration, CoolDown, CritMultiplier, CritChance, AmmoCap, ClipSize, Range,
    Spread, Damage, SpreadContinuou, Def
}
