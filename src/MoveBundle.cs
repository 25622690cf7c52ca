/*
 * A movement input made of a direction and a boost flag; Equals compares both and treats null as
 * unequal.
 */
using UnityEngine;

public class MoveBundle {
    public Vector2 direction;
    public bool boosting;

    public MoveBundle(Vector2 v2, bool b) {
        direction = v2;
        boosting = b;
    }

    public bool Equals(MoveBundle p) {
        if (p == null) {
            return false;
        }
        return (direction.Equals(p.direction)) && (boosting == p.boosting);
    }
}
