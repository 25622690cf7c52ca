/*
 * Overlay for remote tanks: reads name and hit-point fraction from RemoteTank rather than the
 * Unit's hit points, and shows the bar for a fixed time after each hit.
 */
using UnityEngine;
using TDSTK;

public class RemotePlayerOverlay : PlayerOverlay
{

    RemoteTank remoteTank;
    float attackTime = -99;
    public override void init(Canvas canvas, Unit u, System.Action<PlayerOverlay> destroyCB)
    {
        u.addAttckFunc(this.onAttack);
        this.remoteTank = u.GetComponent<RemoteTank>();
        base.init(canvas, u, destroyCB);
    }
    /// <summary>
    /// Only records the hit time and returns the damage unchanged.
    /// </summary>
    float onAttack(AttackInstance a, float df, float hp)
    {
        this.attackTime = Time.time;
        return df;
    }
    protected override bool showHpbar(Unit unit)
    {
        return this.attackTime + Constant.REMOTE_PLAYER_SHOW_HP_TIME >= Time.time;
    }
    internal override float getHpPercentage()
    {
        return this.remoteTank.hpPercentage;
    }

    internal override string getNickName()
    {
        return this.remoteTank.nickname;
    }
}
