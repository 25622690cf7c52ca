/*
 * Mirrors another player's tank from network messages. Each message tag updates some state: a
 * position snap, the pending move or fire input, the weapon, effects, HP percentage, score, model
 * or kill info. FixedUpdate replays the latest move and fire inputs every physics step until
 * StopMove or StopFire clears them. Local hit points stay pinned at a huge value, while
 * hpPercentage holds the health the sender reports. On removal, the local player gets kill rewards
 * when the message names it as the killer.
 */
using System;
using RFNEet;
using UnityEngine;

public class RemoteTank : RemoteObject {
    internal string nickname;
    internal TDSTK.UnitPlayer up { get; private set; }
    ModelSetuper modelSetuper;
    internal int score { get; private set; }
    MoveBundle moveBundle;
    FireWeaponDto fireDto;
    internal float hpPercentage { get; private set; }
    KillNumShower killNumShower;
    TBCAttr attr;



    private void Awake() {
        hpPercentage = 1;
        modelSetuper = GetComponent<ModelSetuper>();
        attr = GetComponent<TBCAttr>();
        up = GetComponent<TDSTK.UnitPlayer>();
        up.playerSelf = false;

        up.hitPoint = up.hitPointFull = 100000000;
        up.addOnEffectFunc(checkApplyEffect);
        gameObject.name = "RemoteTank";
        Destroy(GetComponent<PortableAiSpaw>());
        killNumShower = gameObject.AddComponent<KillNumShower>();
    }


    /// <summary>
    /// Returns false for effect IDs listed in remoteBanEffectIds and true for all others.
    /// </summary>
    bool checkApplyEffect(TDSTK.Effect e) {
        return !GameManager.getInstance().remoteBanEffectIds.Contains(e.ID);
    }


    private void Start() {
        gameObject.layer = TDSTK.TDS.GetLayerAIUnit();
        up.SwitchWeapon(up.weaponID);

        name = name + "_" + pid;
    }

    void FixedUpdate() {
        try {
            // Reapplied every physics step, which undoes any local damage taken since the last
            // one.
            up.hitPoint = up.hitPointFull = 100000000;
            moveTank();
            fire();
        } catch (Exception e) {
            Debug.Log(e);
        }
    }


    void moveTank() {
        if (moveBundle != null) {
            up.Move(moveBundle.direction, moveBundle.boosting);
        }
    }


    void fire() {
        if (fireDto != null) {
            up.turretObj.rotation = fireDto.rotation.toQuaternion();
            // The turret is aimed every step, but it fires, skipping the cooldown, only on steps
            // where CanFire returns 0.
            if (up.CanFire() == 0) {
                up.FireWeaponNoCd(fireDto.cursorPos.toVector2());
            }
        }
    }

    internal override void onRemoteUpdate(RemoteData s) {
        if (up == null) return;
        try {
            Tag t = TagF.parse(s.tag);
            // Parse or DTO errors are caught below and logged, so a bad message affects only its
            // own call.
            switch (t) {
                case Tag.FireWeapon:
                    fireWeapon(s);
                    break;
                case Tag.StopFire:
                    fireDto = null;
                    syncPos(s);
                    break;
                case Tag.MoveTank:
                    moveTank(s);
                    break;
                case Tag.StopMove:
                    moveBundle = null;
                    syncPos(s);
                    break;
                // These tags are handled alike: the message is read as a PosDto and the tank snaps
                // there.
                case  Tag.Collision:
                case Tag.ApplyAttack:
                case Tag.TankShift:
                    syncPos(s);
                    break;
                case Tag.SwtichWeapon:
                    switchWeapon(s);
                    break;
                case Tag.TankEffect:
                    applyEffect(s);
                    break;
                case Tag.PlusAttr:
                    plusAttr(s);
                    break;
                case Tag.HpUpdate:
                    updateHp(s);
                    break;
                case Tag.ModelChange:
                    modelChange(s);
                    break;
                case Tag.ScoreUpdate:
                    updateScore(s);
                    break;
                case Tag.KillOne:
                    killOne(s);
                    break;
            }
        } catch (Exception e) {
            Debug.Log(e);
        }
    }

    void killOne(RemoteData rd) {
        KillOneDto dto = rd.to<KillOneDto>();
        killNumShower.setKillInfo(dto.num, dto.dn, -99f);
        transform.position = dto.pos.toVector3(transform.position.y);
    }


    void updateScore(RemoteData s) {
        ScoreUpdateDto dto = s.to<ScoreUpdateDto>();
        score = dto.score;
    }

    void modelChange(RemoteData s) {
        ModelChangeDto dto = s.to<ModelChangeDto>();
        changeModel(dto.level);
        transform.position = dto.pos.toVector3(transform.position.y);
    }

    internal void changeModel(int level) {
        modelSetuper.changeFitLevel(level);
    }


    void updateHp(RemoteData s) {
        HpUpdateDto dto = s.to<HpUpdateDto>();
        this.hpPercentage = dto.p;
        this.transform.position = dto.pos.toVector3(transform.position.y);
    }


    void plusAttr(RemoteData s) {
        PlusAttrDto dto = s.to<PlusAttrDto>();
        PlusAttrDto.Bundle b = dto.getBundle();
        attr.plus(b.type, b.value);
    }


    internal void init(TankDto d) {
        nickname = d.name;
        // The kill-info callback only invokes its last argument.
        killNumShower.init(up, nickname, (i, dn, s, p) => { p(); });
        transform.position = d.pos.toVector3(transform.position.y);
        score = d.score;
        up.SwitchWeapon(d.weapon);
        attr.setData(d.attr);
        // Kill info is restored only when the tank joins with kills, together with their remaining
        // time.
        if (d.killnum > 0) {
            killNumShower.setKillInfo(d.killnum, string.Empty, d.killTimeleft);
        }
    }


    void applyEffect(RemoteData s) {
        EffectDto dto = s.to<EffectDto>();
        TDSTK.Effect e = TDSTK.EffectDB.CloneItem(TDSTK.EffectDB.GetEffectIndex(dto.id));
        transform.position = dto.pos.toVector3(transform.position.y);
        // Of the cloned effect only the stun flag is used; nothing else is applied to the unit
        // here.
        if (e.stun) {
            up.stun = true;
        }
    }


    void switchWeapon(RemoteData s) {
        SwitchWeaponDto dto = s.to<SwitchWeaponDto>();
        up.SwitchWeapon(dto.wid);
    }


    void syncPos(RemoteData s) {
        PosDto dto = s.to<PosDto>();
        transform.position = dto.toVector3(transform.position.y);
    }


    void fireWeapon(RemoteData s) {
        fireDto = s.to<FireWeaponDto>();
    }


    void moveTank(RemoteData s) {
        MoveDto dto = s.to<MoveDto>();
        // Snaps to the sender's reported x/z and keeps the current height, then catches up for
        // network delay and clears any stun left by an earlier effect.
        Vector3 lastPos = transform.position;
        transform.position = dto.pos.toVector3(lastPos.y);
        moveBundle = new MoveBundle(dto.direction.toVector2(), dto.boosting);
        repayTimeGap(dto, moveBundle);
        up.stun = false;
    }


    //现在正向推进移动时间差
    void repayTimeGap(MoveDto md, MoveBundle mb) {
        try {
            // The time since the sender's timestamp is capped at Time.maximumDeltaTime; a negative
            // gap makes timeMax negative, and then no steps run.
            float timeGap = Mathf.Min(api.getCurrentServerTime() - md.serverTime, Time.maximumDeltaTime);
            float timeMax = timeGap / Time.fixedDeltaTime * 0.75f;

            // Replays about three quarters of the missed physics steps: a 0.1 s gap with
            // fixedDeltaTime 0.02 gives timeMax 3.75, so Move runs for counts 0 to 3, four times.
            for (float count = 0; count < timeMax; count++) {
                up.Move(mb.direction, mb.boosting);
            }
        } catch (Exception e) {
            Debug.Log(e);
        }
    }


    internal override void onRemoved(RemoteData rd) {
        try {
            Debug.Log("RemoteTank onRemoved");
            setupKillRewardExp(rd);
            if (gameObject != null) {
                up.Destroyed(null);
            }
        } catch (Exception e) {
            Debug.Log(e);
        }
    }


    void setupKillRewardExp(RemoteData rd) {
        // Only a Killed message grants rewards, and only when the killer is this client; the exp
        // value goes to both GainExp and the game score.
        if (rd != null && rd.tag != null && TagF.parse(rd.tag) == Tag.Killed) {
            PlayerKilledDto killDto = rd.to<PlayerKilledDto>();
            if (killDto.killer.Equals(api.meId)) {
                GameManager.getInstance().localPlayer.GainExp(killDto.exp);
                GameManager.getInstance().localTank.killOne(nickname);
                TDSTK.GameControl.GainScore(killDto.exp);
            }
        }
    }
}
