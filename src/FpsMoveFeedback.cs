/*
 * Raises the player's move speed scale while moving whenever the fixed timestep exceeds its
 * baseline, and puts it back to 1 when movement stops.
 */
using UnityEngine;
using TDSTK;

public class FpsMoveFeedback : MonoBehaviour
{
    UnitPlayer player;
    public float maxScale = 1.5f;
    public float minScale = 1f;
    // Use this for initialization
    void Start()
    {
        player = GetComponent<UnitPlayer>();
        player.moveCb += onMove;
        player.stopMoveCb += onStopMove;
    }

    private void onMove(Vector2 direction, bool boosting)
    {
        if (Time.fixedDeltaTime * 0.8f > GameManager.originalFixedTime)
        {
            // With fixedDeltaTime 0.05 and a baseline of 0.02, s = 0.04 / 0.02 = 2, which clamps
            // to 1.5.
            var s = Time.fixedDeltaTime * 0.8f / GameManager.originalFixedTime;
            player.moveSpeedScale = Mathf.Clamp(s, minScale, maxScale);
        }
    }

    private void onStopMove()
    {
        player.moveSpeedScale = 1;
    }
}
