using TDSTK;
using UnityEngine;

/// <summary>
/// Decides for its fake player, on the owner's client only, every decideInterval seconds: draws a
/// target among the findable players (real players weighted by fakePlayerHitRealPlayerPoint,
/// others by OTHER_POINT), goes toward it until it is within the weapon's range, then to the
/// spawn point nearest it while turning and firing at it. With no target it roams to the spawn
/// point farthest from it, or the nearest when that one lies outside the bounds.
/// </summary>
public class FakePlayerDecider : MonoBehaviour
{
    const int OTHER_POINT = 100;
    const float ARRIVED_DIST = 1f;
    public float decideInterval = 0.5f;
    AiFakePlayer ai;
    UnitPlayer target;

    internal void init(AiFakePlayer ai)
    {
        this.ai = ai;
        InvokeRepeating("decide", decideInterval, decideInterval);
    }

    void decide()
    {
        if (!ai.isOwner())
        {
            return;
        }
        if (target == null || target.IsDestroyed() || !target.aiFindble)
        {
            target = drawTarget();
        }
        var pos = transform.position;
        var border = RandomPlaceBorner.getInstance();
        bool inRange = false;
        if (target == null)
        {
            if (Vector3.Distance(ai.p, pos) < ARRIVED_DIST || ai.p == Vector3.zero)
            {
                ai.p = border.getFarPoint(pos).position;
                if (!GlobalMethod.containsBoundary(new Vector2(ai.p.x, ai.p.z)))
                {
                    ai.p = border.getNearPoint(pos).position;
                }
            }
        }
        else
        {
            var tp = target.transform.position;
            inRange = Vector3.Distance(tp, pos) <= ai.player().getCurrentWeapon().GetRange();
            ai.p = inRange ? border.getNearPoint(tp).position : tp;
        }
        var d = ai.p - pos;
        var v = d.magnitude < ARRIVED_DIST ? Vector2.zero : new Vector2(d.x, d.z).normalized;
        if (v != ai.getMoveV())
        {
            ai.setMoveV(v);
        }
        if (inRange)
        {
            var aim = target.transform.position - pos;
            aim.y = 0;
            ai.setFireCmd(true, Quaternion.LookRotation(aim));
        }
        else if (ai.shooting)
        {
            ai.setFireCmd(false, ai.player().turretObj.rotation);
        }
    }

    UnitPlayer drawTarget()
    {
        var drawer = new LuckyDrawer<UnitPlayer>();
        bool any = false;
        foreach (var u in FindObjectsOfType<UnitPlayer>())
        {
            int point = GlobalMethod.isRealPlayer(u) ? ModeConfigs.i().config.fakePlayerHitRealPlayerPoint : OTHER_POINT;
            if (u != ai.player() && u.aiFindble && !u.IsDestroyed() && point > 0)
            {
                drawer.add(u, point);
                any = true;
            }
        }
        return any ? drawer.draw() : null;
    }
}
