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
    // The finger holding the stick: its index among the held fingers (Input's touches); -1 when free.
    public int pointId => isOnDrag ? Input.held.IndexOf(finger) : -1;
    Vector2 finger;
    // Whether a touch starting at this screen point may take the stick. The host's stick has no
    // touch point, so drag does not ask it.
    public Func<Vector2, bool> onCustomEnable;

    public void drag(float x, float y)
    {
        axisX.axisValue = x;
        axisY.axisValue = y;
        if (!isOnDrag)
        {
            // The finger rests on the stick's own screen point.
            finger = transform.position;
            Input.held.Add(finger);
        }
        isOnDrag = true;
    }

    public void release()
    {
        axisX.axisValue = 0;
        axisY.axisValue = 0;
        if (isOnDrag) Input.held.Remove(finger);
        isOnDrag = false;
    }

    void OnDestroy()
    {
        release();
    }

    // Fingers on the screen: each held stick, and the mouse in the frame its button goes up.
    public static int GetTouchCount()
    {
        return Input.touchCount > 0 ? Input.touchCount : Input.GetMouseButtonUp(0) ? 1 : 0;
    }
}
