/*
 * Turns touches or mouse input into movement and tap-to-shoot for the local player. Each physics
 * step rebuilds shootPoss from the current touch points, skipping those on the attribute panel
 * while it shows. The move joystick then moves the player and removes its own touch from the list.
 * The turret aims and fires at the first point left over; when nothing is left, firing stops.
 * Update also runs this step on a mouse release, and tapFrame keeps one tap from firing twice.
 */
using UnityEngine;
using UnityEngine.UI;
using TDSTK;
using System.Collections.Generic;
using System;
public class MobileClickShootInputer : MonoBehaviour,InputCallbackSeter
{
    UnitPlayer player;
    ETCJoystick joystickMove1;
    Dictionary<ETCJoystick,Image[]> imgMap = new Dictionary<ETCJoystick, Image[]>();
    List<Vector2> shootPoss = new List<Vector2>();
    /// <summary>
    /// Only Joystick1 drives input. Joystick2's object is destroyed, yet both joysticks are still
    /// entered into imgMap.
    /// </summary>
    private void Awake()
    {
        attrPluser = GameObject.FindObjectOfType<AttrPluser>();
        joystickMove1 = GlobalMethod.getComponentByName<ETCJoystick>(gameObject,"Joystick1");
        var j = GlobalMethod.getComponentByName<ETCJoystick>(gameObject,"Joystick2");
        GameObject.Destroy(j.gameObject);

        thisObj = gameObject;
        rectT = thisObj.GetComponent<RectTransform>();
        canvasGroup = thisObj.GetComponent<CanvasGroup>();
        if (canvasGroup == null) canvasGroup = thisObj.AddComponent<CanvasGroup>();
        rectT.localPosition = Vector3.zero;
        setupJoystick(joystickMove1);
        setupJoystick(j);
    }
    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so each joystick can be registered only once.
    /// </summary>
    void setupJoystick(ETCJoystick j)
    {
        imgMap.Add(j,j.GetComponentsInChildren<Image>());
    }
    AttrPluser attrPluser;
	// Use this for initialization
	void Start ()
	{
        // center is set from the player's screen position and stays zero until a player exists.
        player = GameControl.GetPlayer();
        // Without a player yet, FixedUpdate runs this again once there is one.
        if (player == null)
        {
            return;
        }
        var screenCenter = Camera.main.WorldToScreenPoint(player.transform.position);
        center = new Vector2(screenCenter.x,screenCenter.y);
         
	}
    Vector2 center;
    Action onMoveing;
    Action onFireing;
    GameObject thisObj;
    RectTransform rectT;
    CanvasGroup canvasGroup;
    // The frame whose tap fired, so a frame with several fixed steps fires it once.
    int tapFrame = -1;
    void Update()
    {
        // A tap belongs to its frame: a frame with no fixed step still handles it.
        if (Input.GetMouseButtonUp(0) && tapFrame != Time.frameCount && !joystickMove1.isOnDrag)
        {
            FixedUpdate();
        }
    }
    void FixedUpdate()
    {
        // Start is retried on each step, so the inputer waits for a player to appear instead of
        // failing.
        if (player == null)
        {
            Start();
            if (player == null)
            {
                return;
            }
        }
        if (player.IsDestroyed())
        {
            return;
        }
        // The list must be rebuilt before drag, because drag removes the joystick's touch from it
        // and canShoot reads what remains.
        initTouchList();
        drag(joystickMove1);
        if (canShoot())
        {
            player.AimTurretMouse(shootPoss[0]);
            player.FireWeapon(shootPoss[0]);
            if (onFireing != null)
            {
                onFireing();
            }
        }
        else
        {
            player.fireCb.stopFire();
        }
    }
    bool canShoot()
    {
        // With more than one touch and a leftover point, the shot goes to the first point.
        // Otherwise a mouse release with a point left fires once, but only while the move joystick isn't dragging.
        if (ETCJoystick.GetTouchCount() > 1 && shootPoss.Count > 0)
        {
            return true;
        }
        else if (Input.GetMouseButtonUp(0)&&!joystickMove1.isOnDrag && shootPoss.Count > 0 && tapFrame != Time.frameCount)
        {
            tapFrame = Time.frameCount;
            return true;
        }
        return false;
    }
    /// <summary>
    /// ETCJoystick's touch count decides how many points are read. When Input has no touches, every
    /// entry is the mouse position.
    /// </summary>
    void initTouchList()
    {
        shootPoss.Clear();
        var n = ETCJoystick.GetTouchCount();
        for (var i = 0; i < n;i++)
        {
            var v = Input.touchCount > 0 ? Input.GetTouch(i).position : (Vector2)Input.mousePosition;
            // A point is kept unless the attribute panel is showing and the point lies inside its
            // rect.
            if (!attrPluser.isShowing()||!attrPluser.isHitInAttrPlusRect(v))
            {
                shootPoss.Add(v);
            }
        }
    }
    /// <summary>
    /// Moves the player only while the joystick is active, dragged and focused; otherwise the
    /// player stops.
    /// </summary>
    void drag(ETCJoystick j)
    {
        if (j.isActiveAndEnabled && j.isOnDrag && j.focused)
        {
            var v = new Vector2(j.axisX.axisValue, j.axisY.axisValue);
            v = GlobalMethod.fitWasdMove(v);
            player.Move(v, false);
            if (onMoveing != null)
            {
                onMoveing();
            }
            // A negative pointId drops the first entry; otherwise the point of the touch at pointId is
            // removed.
            if (j.pointId < 0)
            {
                shootPoss.RemoveAt(0);
            }else
            {
                removeShootList(Input.GetTouch(j.pointId).position);
            }
        }
        else
        {
            player.stopMove();
        }
    }
    /// <summary>
    /// Removes only the first point within 10 pixels of v. For example, (100,200) against (105,203)
    /// is about 5.8 away and is removed, while (112,200) is 12 away and is kept. With no close
    /// point the list is left unchanged.
    /// </summary>
    void removeShootList(Vector2 v)
    {
        for (var i = 0; i < shootPoss.Count; i++)
        {
            var p = shootPoss[i];
            var dist = Vector2.Distance(p, v);
            if (dist < 10)
            {
                shootPoss.Remove(p);
                return;
            }
        }
    }
    void actived(bool b, ETCJoystick j)
    {
        if (b != j.focused)
        {
            foreach (var img in imgMap[j])
            {
                img.color = b ? Color.white : new Color(1,1,1,0.1f);
            }
            j.focused = b;
        }
    }
    /// <summary>
    /// These button hooks do nothing until a player has been found.
    /// </summary>
    public void OnFireButton()
    {
        if (player != null)
        {
            player.FireWeapon();
        }
    }
    public void OnAbilityButton()
    {
        if (player != null)
        {
            player.FireAbility();
        }
    }
    public void OnAbilityButtonAlt()
    {
        if (player != null)
        {
            player.FireAbilityAlt();
        }
    }

    public void setOnMoveing(Action a)
    {
        onMoveing = a;
    }

    public void setOnFireing(Action a)
    {
        onFireing = a;
    }

}
