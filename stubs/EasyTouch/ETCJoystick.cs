// Stand-in for Easy Touch's ETCJoystick (a touch-control package): a stick held by the host's
// `stick NAME X Y` (drag) and let go by `stick NAME off` (release).
using System;
using UnityEngine;

public class ETCJoystick : MonoBehaviour
{
    public class ETCAxis
    {
        public float axisValue;
    }

    public ETCAxis axisX = new ETCAxis();
    public ETCAxis axisY = new ETCAxis();
    public bool isOnDrag;
    public bool focused = true;
    // The finger holding the stick: held sticks are counted first by GetTouchCount, so 0; -1 when free.
    public int pointId = -1;
    // Whether a touch starting at this screen point may take the stick. The host's stick has no
    // touch point, so drag does not ask it.
    public Func<Vector2, bool> onCustomEnable;

    public void drag(float x, float y)
    {
        axisX.axisValue = x;
        axisY.axisValue = y;
        isOnDrag = true;
        pointId = 0;
    }

    public void release()
    {
        axisX.axisValue = 0;
        axisY.axisValue = 0;
        isOnDrag = false;
        pointId = -1;
    }

    // Fingers on the screen: each held stick, and the mouse in the frame its button goes up.
    public static int GetTouchCount()
    {
        int n = Input.GetMouseButtonUp(0) ? 1 : 0;
        foreach (var j in FindObjectsOfType<ETCJoystick>())
        {
            if (j.isOnDrag) n++;
        }
        return n;
    }
}
