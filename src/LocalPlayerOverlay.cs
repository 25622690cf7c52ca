/*
 * Overlay for the local tank: shows its bar whenever hit points are below full and reports larger
 * changes to LocalTank.
 */
using UnityEngine;
using TDSTK;

public class LocalPlayerOverlay : PlayerOverlay
{

    LocalTank localTank;
    public override void init(Canvas canvas, Unit u, System.Action<PlayerOverlay> destroyCB)
    {
        localTank = u.GetComponent<LocalTank>();
        base.init(canvas, u, destroyCB);
    }

    protected override bool showHpbar(Unit u)
    {
        return u.hitPoint < u.hitPointFull;
    }
    float _lastHpPercentage = 1;
    internal override float getHpPercentage()
    {
        var per = this.unit.hitPoint / unit.hitPointFull;
        // Reports only after the fraction moves more than HP_SHOW_ALERT_INTERVAL; this runs only
        // while the bar shows, so a return to full is not reported here.
        if (Mathf.Abs(per - _lastHpPercentage) > Constant.HP_SHOW_ALERT_INTERVAL)
        {
            _lastHpPercentage = per;
            this.localTank.updateHpPercentage(_lastHpPercentage);
        }
        return per;
    }

    internal override string getNickName()
    {
        return localTank.nickname;
    }
}
