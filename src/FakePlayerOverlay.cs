/*
 * Overlay for AI fake players: shows the AiFakePlayer nickname and reveals the hit-point bar for a
 * fixed time after each hit.
 */
using UnityEngine;
using TDSTK;

public class FakePlayerOverlay : PlayerOverlay
{
    AiFakePlayer ai;
    float attackTime = -99;
    public override void init(Canvas canvas, Unit u, System.Action<PlayerOverlay> destroyCB)
    {
        // ai is set before base.init, which calls getNickName and so needs it.
        u.addAttckFunc(this.onAttack);
        this.ai = u.GetComponent<AiFakePlayer>();
        base.init(canvas, u, destroyCB);
    }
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
        return this.unit.hitPoint / unit.hitPointFull;
    }

    internal override string getNickName()
    {
        return this.ai.nickname;
    }
}
