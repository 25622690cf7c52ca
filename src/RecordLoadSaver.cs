/*
 * Connects one local tank to its TankRecord in the shared Record. load finds or creates the tank
 * record and applies level, experience, weapon, attributes and model to the player. save copies
 * attributes and progress back and persists the whole Record, and delete removes the tank so later
 * saves do nothing. load must run first, since save reads the player it stores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityStomp;

public class RecordLoadSaver : MonoBehaviour
{
    private TankRecord tankR;
    private LocalTank localTank;
    private TDSTK.UnitPlayer player;
    private AttrPluser attrPluser;
    private String tankId;
    private bool _deleted = false;

    void init(TDSTK.UnitPlayer player, string tankId)
    {
        this.player = player;
        this.tankId = tankId;
        localTank = player.GetComponent<LocalTank>();
        initTankR(tankId);
    }

    private void initTankR(string tankId)
    {
        if (RecordStoreUtils.getRecord().tankMap.ContainsKey(tankId))
        {
            tankR = RecordStoreUtils.getRecord().tankMap[tankId];
        }
        else
        {
            tankR = new TankRecord();//没有任何记录，使用默认的最低模板
            tankR.name = "HI" + UidUtils.getRandomString(5);
            RecordStoreUtils.getRecord().tankMap.Add(tankId, tankR);
            //初始状态不需要saveRecord。新创建时也不需要load
        }
    }

    public void load(TDSTK.UnitPlayer localPlayer, string tankId)
    {
        init(localPlayer, tankId);
        localTank.nickname = tankR.name;
        localTank.tankId = tankId;
        player.progress.level = tankR.level;
        player.progress.exp = tankR.exp;
        player.SwitchWeapon(getPlayerWeaponIdx(localPlayer, tankR.weaponId));
        localTank.attr.load(tankR.attrMap, tankR.attrHistory);
        attrPluser = UnityEngine.Object.FindObjectOfType<AttrPluser>();
        // The UI is refreshed with level minus 1, for example 4 for a level 5 tank.
        attrPluser.refleshUI(player.progress.level - 1);
        player.GetComponent<ModelSetuper>().init(player, tankR.seriesId, tankR.paintId, tankR.level);
        localTank.onLoaded();
    }

    /// <summary>
    /// Maps a weapon ID to its index in the player's weapon list; an ID not in the list throws.
    /// </summary>
    public static int getPlayerWeaponIdx(TDSTK.UnitPlayer p, int weaponID)
    {
        for (int i = 0; i < p.weaponList.Count; i++)
        {
            if (p.weaponList[i].ID.Equals(weaponID))
            {
                return i;
            }
        }
        throw new Exception("not find thow weapon id = " + weaponID);
    }

    internal void save(LocalTank lt)
    {
        this.localTank = lt;
        if (localTank != null && !_deleted)
        {
            tankR.attrMap = localTank.attr.getAttrMap();
            tankR.attrHistory = new List<AttrType>(localTank.attr.getAttrHistory());
            tankR.exp = player.progress.exp;
            tankR.level = player.progress.level;
            RecordStoreUtils.getRecord().put(tankId, tankR);
            RecordStoreUtils.getInstance().save(RecordStoreUtils.getRecord());
        }
    }

    /// <summary>
    /// Removes the tank only from the in-memory Record and does not persist. The _deleted flag then
    /// blocks save for this component.
    /// </summary>
    internal void delete(LocalTank lt)
    {
        this.localTank = lt;
        if (localTank != null)
        {
            RecordStoreUtils.getRecord().removeTank(tankId);
            _deleted = true;
        }
    }
}
