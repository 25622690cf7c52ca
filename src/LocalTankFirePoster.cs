/*
 * Reports the local tank's firing to the network. UnitPlayer calls fireWeapon while firing and
 * stopFire when it stops. postDto holds the last posted FireWeaponDto, so repeated calls with the
 * same cursor post nothing, and its non-null state marks an ongoing fire.
 */
using System;
using TDSTK;
using UnityEngine;

public class LocalTankFirePoster : UnitPlayerFireCB
{
    private LocalTank tank;

    private FireWeaponDto postDto;
    
    private Quaternion lastQuaternion;

    internal LocalTankFirePoster(LocalTank tank)
    {
        this.tank = tank;
    }

    private static readonly float AIM_RADIUS = 1f;
    /// <summary>
    /// 实际射击的时机。当前射击代码可能没有触发实际的射击--比如arrow操作时
    /// </summary>
    public void fireWeapon(Vector2 cursorPos)
    {
        // A changed cursor also posts, with the turret's current rotation. The cursor is compared
        // with the value read back from the stored Pos.
        if (postDto == null || !cursorPos.Equals(postDto.cursorPos.toVector2()))
        {//只有在第一次时发送
            postKeepDto(cursorPos);
        }
    }

    private void willShootPlayer()
    {
        Vector3 weaponPos = tank.up.getCurrentWeapon().transform.position;
        Vector3 localPos = tank.up.transform.position;
        Vector3 direction = weaponPos - localPos;
        direction = new Vector3(direction.x, 0, direction.z);
        RaycastHit hit;
        var layMask = 1 << LayerMask.NameToLayer("AI");
        if (Physics.SphereCast(localPos, AIM_RADIUS,
        direction, out hit, tank.up.getCurrentWeapon().GetRange() * 1.5f, layMask))
        {
            var hitUnit = hit.collider.GetComponent<Unit>();
            UnitType uType = TDSUtility.getUnitType(hitUnit);
            if (uType == UnitType.OpponentPlayer)
            {
                tellPlayerPos(hitUnit);
            }
        }
    }

    private void tellPlayerPos(Unit u)
    {
        RemoteTank remoteTank = u.GetComponent<RemoteTank>();
        TellSyncPosToRemoteTankDto td = new TellSyncPosToRemoteTankDto();
        td.pos = new Pos(remoteTank.transform.position);
        remoteTank.tellLocalObject(td);
    }

    private void postKeepDto(Vector2 cursorPos)
    {
        postDto = new FireWeaponDto();
        postDto.cursorPos = new Pos(cursorPos);
        postDto.rotation = new QuaternionDto(tank.up.turretObj.rotation);
        tank.post(postDto);
    }

    public void stopFire()
    {
        // Posts StopFire once per firing run. A second stopFire, or one before any fire, does
        // nothing.
        if (postDto != null)
        {
            postDto = null;
            tank.postPos(Tag.StopFire);
        }
    }
}
