/*
 * Twin-stick touch control for the local player: one joystick moves and the other aims and fires.
 * Each physics step reads both sticks; releasing the move stick stops the player, and releasing
 * the aim stick stops firing. While aiming, the turret first follows the stick, then autoAim may
 * turn it toward an AI unit found by a sphere cast. The weapon then fires toward a far point in
 * the stick's direction from the player's screen position.
 */
using UnityEngine;
using UnityEngine.UI;
using TDSTK;
using System;
public class MobileInputer : MonoBehaviour,InputCallbackSeter
{
    public UnitPlayer player;
    ETCJoystick joystickMove,joystickAim;
    GameObject thisObj;
    RectTransform rectT;
    CanvasGroup canvasGroup;
    Vector2 center;
    Action onMoveing;
    Action onFireing;

    public float autoAimRadius = 5;
    private void Awake()
    {
        joystickMove = GlobalMethod.getComponentByName<ETCJoystick>(gameObject,"Joystick1");
        joystickAim = GlobalMethod.getComponentByName<ETCJoystick>(gameObject,"Joystick2");
        thisObj = gameObject;
        rectT = thisObj.GetComponent<RectTransform>();
        canvasGroup = thisObj.GetComponent<CanvasGroup>();
        if (canvasGroup == null) canvasGroup = thisObj.AddComponent<CanvasGroup>();
        rectT.localPosition = Vector3.zero;
    }
    void handleLeftRightEnable()
    {
        // Each stick accepts input only on its own side of the player's screen x: the move stick
        // to the right, the aim stick to the left.
        joystickMove.onCustomEnable = v => v.x > center.x;
        joystickAim.onCustomEnable = v => v.x < center.x;
    }
    void Start()
    {
        player = GameControl.GetPlayer();
        // Without a player yet, FixedUpdate runs this again once there is one.
        if (player == null)
        {
            return;
        }
        // Without turret rotation, the aim stick's parent is hidden.
        joystickAim.transform.parent.gameObject.SetActive(player.enableTurretRotate);
        var screenCenter = Camera.main.WorldToScreenPoint(player.transform.position);
        center = new Vector2(screenCenter.x,screenCenter.y);
        handleLeftRightEnable();
    }

    void FixedUpdate()
    {
        // Start is retried on each step until a player exists.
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
        if (joystickMove.isOnDrag)
        {
            var v = new Vector2(joystickMove.axisX.axisValue,joystickMove.axisY.axisValue);
            v = GlobalMethod.fitWasdMove(v);
            player.Move(v, false);
            if (onMoveing != null)
            {
                onMoveing();
            }
        }else
        {
            player.stopMove();
        }
        if (joystickAim.isOnDrag)
        {
            var v = new Vector2(joystickAim.axisX.axisValue, joystickAim.axisY.axisValue);
            // A centred aim stick neither aims nor fires, but it does not stop firing either.
            if (v != Vector2.zero)
            {
                player.AimTurretDPad(v);
                // autoAim runs after AimTurretDPad, so a hit overrides the stick rotation.
                autoAim();
                // For example, center (400,300) and v (0.5,0) give a target of (900,300).
                var target = center + v * 1000f;
                player.FireWeapon(target);
                if (onFireing != null)
                {
                    onFireing();
                }
            }
        
        }
        else
        {
            player.fireCb.stopFire();
        }
    }
    /// <summary>
    /// Casts a sphere of autoAimRadius from the player along the weapon's offset, flattened to the
    /// ground plane. The cast reaches 1.5 times the weapon range (15 for a range of 10) and hits
    /// only the AI layer. A hit without a Unit leaves the turret unchanged and returns false.
    /// </summary>
    bool autoAim()
    {
        var wpPos = player.getCurrentWeapon().transform.position;
        var playerPos = player.transform.position;
        var direction = wpPos - playerPos;
        direction = new Vector3(direction.x, 0, direction.z);
        RaycastHit hit;
        var mask = 1 << LayerMask.NameToLayer("AI");
        if (Physics.SphereCast(playerPos,autoAimRadius, direction, out hit, player.getCurrentWeapon().GetRange()*1.5f,mask))
        {

            var target = hit.collider.GetComponent<Unit>();
            if (target != null)
            {
                
                var r = Quaternion.LookRotation(target.transform.position - player.transform.position, Vector3.up);
                player.turretObj.rotation = r;
                return true;
            }

        }
        return false;
    }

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
