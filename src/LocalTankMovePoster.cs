/*
 * Filters movement input from UnitPlayer into MoveDto posts. onMove posts only when the new
 * MoveBundle is not Equal to the last posted one. onStopMove posts one StopMove position, then
 * clears the bundle so the next move posts again.
 */
using System;
using UnityEngine;

public class LocalTankMovePoster
{
    private LocalTank tank;

    private MoveBundle moveBundle;

    internal LocalTankMovePoster(LocalTank tank)
    {
        this.tank = tank;
    }

    internal void onMove(Vector2 direction, bool boosting)
    {
        var b = new MoveBundle(direction, boosting);
        if (!b.Equals(moveBundle))
        {
            moveBundle = b;
            postMoveData(moveBundle);
        }
    }

    internal void onStopMove()
    {
        if (moveBundle != null)
        {
            moveBundle = null;
            tank.postPos(Tag.StopMove);
        }
    }

    private void postMoveData(MoveBundle m)
    {
        MoveDto md = new MoveDto();
        md.direction = new Pos(m.direction);
        md.boosting = m.boosting;
        md.pos = new Pos(tank.transform.position);
        md.serverTime = tank.api.getCurrentServerTime();
        tank.post(md);
    }
}
