/*
 * Turns a RemoteData announcement from another peer into a local object, chosen by its tag: a
 * remote tank, an AI unit, an item or a fake player. The result goes back to RemotePlayerRepo, and
 * null means nothing is created. Prefabs and spawners come from inspector fields or from
 * components found in Awake.
 */
using RFNEet;
using System;
using TDSTK;
using UnityEngine;

//RemotePlayerRepo需要的（内存生成）对象可以定制
public class RemoteObjectCreater : MonoBehaviour
{
    public UnitPlayer remotePlayerPrefab;
    ItemSyncManager ism;
    AiSpawer aiSpawer;
    public FakePlayerSpawer fakePlayerSpawer;
    private PlayerUiOverlayManager overlayManager;
    private Func<bool> testF;

    private void Awake()
    {
        ism = GetComponent<ItemSyncManager>();
        overlayManager = FindObjectOfType<PlayerUiOverlayManager>();
        aiSpawer = GetComponent<AiSpawer>();
    }
    /// <summary>
    /// 启动 [重]生成对象
    /// </summary>
    /// <param name="rpr"></param>
    /// <param name="rd"></param>
    /// <returns></returns>
    public RemoteObject onNewRemoteObjectCreated(RemotePlayerRepo rpr, RemoteData rd)
    {
        if (GameControl.IsGameOver())
        {
            return null;
        }
        try
        {
            // Unknown tags return null. Any exception, such as a failing tag parse or DTO
            // conversion, is logged with the tag and raw source and also returns null.
            Tag tag = TagF.parse(rd.tag);
            if (tag == Tag.NewTank)
            {
                return createTank(rd);
            }
            else if (tag == Tag.NewAi)
            {
                return createAi(rd);
            }
            else if (tag == Tag.NewItem)
            {
                return createItem(rd);
            }
            else if (tag == Tag.NewFakeAi)
            {
                return createFakeAi(rd);
            }
            return null;
        }
        catch (Exception e)
        {
            Debug.Log("onNewRemoteObjectCreated tag="+rd.tag + " content=" + rd.getSource());
            Debug.Log(e);
            return null;
        }
    }

    private CommRemoteItem createItem(RemoteData rd)
    {
        ItemInitDto iidto = rd.to<ItemInitDto>();
        return ism.createItem(iidto.iid, iidto.pos.toVector3());
    }

    private RemoteObject createFakeAi(RemoteData rd)
    {
        FakeAiInitDto da = rd.to<FakeAiInitDto>();
        FakePlayerInfo fpi = new FakePlayerInfo();
        fpi.mb = da.mb;
        fpi.name = da.name;
        fpi.nickname = da.nickname;
        fpi.score = da.score;
        fpi.vector3 = da.pos.toVector3();
        fpi.weaponId = da.wid;
        // The second argument tells the spawner whether the local game is already in Playing
        // status.
        return fakePlayerSpawer.createFake(fpi, GameManager.getInstance().status == GameStatus.Playing);
    }

    RemoteTank createTank(RemoteData rd)
    {
        var tankdto = rd.to<TankDto>();
        UnitPlayer player = Instantiate(remotePlayerPrefab);
        var rt = player.gameObject.AddComponent<RemoteTank>();
        rt.init(tankdto);
        var weaponId = rt.up.getCurrentWeapon().ID;
        // The tank is kept only if GlobalMethod.reasonAttrMax accepts its attribute map for its
        // current weapon. Otherwise its unit is destroyed and null is returned.
        if (GlobalMethod.reasonAttrMax(weaponId, tankdto.attr))
        {
            player.GetComponent<ModelSetuper>().init(player, tankdto.seriesId, tankdto.paintId, tankdto.modelLevel);
            overlayManager.create<RemotePlayerOverlay>(player);
            // A tank still stoned when it sent its TankDto gets the full INVINCIBLE_TIME here, not
            // the remaining part.
            if (tankdto.stoned)
            {
                PlayerGouster.setInvincible(player, IntoInvincibleTask.INVINCIBLE_TIME);
            }
            return rt;
        }
        else
        {
            suspendRemoteTank(rd, rt);
            return null;
        }
    }

    private void suspendRemoteTank(RemoteData rd, RemoteTank ans)
    {
        ans.up.Destroyed(null);
    }

    CommRemoteAi createAi(RemoteData rd)
    {
        var aiInitDto = rd.to<CreateAiDto>();
        // Spawns by the AI name at the given position and calls init before returning it.
        var ans = aiSpawer.create<CommRemoteAi>(aiInitDto.name, aiInitDto.pos.toVector3());
        ans.init();
        return ans;
    }
}
