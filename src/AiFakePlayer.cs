/*
 * Drives a computer-controlled player tank and keeps its copies in step across the network. The
 * owner sets movement and firing through setMoveV and setFireCmd, which store the value locally
 * and post a DTO. Other peers receive it in onRemoteUpdate, snap to the sent position (keeping
 * their own height) and store the same moveV, shooting, rotation and score. FixedUpdate then moves
 * and fires from that shared state on every peer. Damage taken is scaled by the mode config, and
 * the killer gains experience or score before this object posts its own removal.
 */
using System;
using RFNEet;
using TDSTK;
using UnityEngine;

public class AiFakePlayer:CommRemoteAi
{
    public int minGainExp = 10;
    public int gainExpRange = 50;
    public string nickname = "AiFakePlayer";
    public Vector3 p = Vector3.zero;
    public float playerGotScoreProportion;
    Vector2 moveV = Vector2.zero;
    internal bool shooting = false;
    Quaternion rote = Quaternion.identity;
    internal FakePlayerInfo info;
    private FakePlayerDecider decider;
    internal int score;
    internal ModelBundle modelBundle;
    KillNumShower killNumShower;
    internal bool restarted = false;
    internal override TDSTK.Unit getUnitComponent()
    {
        return GetComponent<UnitPlayer>();
    }

    internal Vector2 getMoveV()
    {
        return moveV;
    }

    /// <summary>
    /// Sets up the kill-count display, whose callback just invokes its fourth argument. It then
    /// marks the player as AI-controlled and hands this object to the FakePlayerDecider on the same
    /// GameObject.
    /// </summary>
    public override void init()
    {
        base.init();
        killNumShower = gameObject.AddComponent<KillNumShower>();
        killNumShower.init(this.player(),this.nickname ,(a,s,d1,d2) => {
            d2();
        });
        this.player().aiControllered=true;
        decider = GetComponent<FakePlayerDecider>();
        decider.init(this);
        gameObject.layer = TDS.GetLayerAIUnit();
    }

    /// <summary>
    /// ua is cast to UnitPlayer, so the cast throws if the unit is of another type.
    /// </summary>
    public UnitPlayer player()
    {
        return (UnitPlayer) ua;
    }
    void Start()
    {
        player().SwitchWeapon(player().weaponID);
        player().onKillOneCb = onKillOne;
    }

    /// <summary>
    /// up is rewarded as the killer. A local player gains a random amount of experience: by default
    /// 10 to 59, since the int Random.Range excludes its maximum. It also gains score equal to that
    /// amount times playerGotScoreProportion, so 30 × 0.5 gives 15. Another fake player only adds
    /// to its score. A killer of any other type gets nothing, and no removal is posted.
    /// </summary>
    internal override void onDestroyed(Unit up)
    {
        var type = TDSUtility.getUnitType(up);
        if (type == UnitType.SelfPlayer)
        {
            var player = (UnitPlayer) up;
            var gainedExp = UnityEngine.Random.Range (minGainExp,minGainExp + gainExpRange);
            player.GainExp(gainedExp);
            up.GetComponent<LocalTank>().killOne(nickname);
            GameControl.GainScore((int)(gainedExp * playerGotScoreProportion));
            postRemoveSelf (null);

        }else if (type == UnitType.FakePlayer)
        {
            
            var fp = up.GetComponent<AiFakePlayer>();
            if(fp!=null){
                fp.score += UnityEngine.Random.Range (minGainExp,minGainExp + gainExpRange);
            }
            postRemoveSelf (null);
        }


    }

    /// <summary>
    /// Only kills of real players count: the count for that nickname is raised, and a KillOneDto
    /// with the count and position is posted so peers show the same number.
    /// </summary>
    void onKillOne(Unit u)
    {
        if(u is UnitPlayer){
            var dn = GlobalMethod.getNickname((UnitPlayer) u);
            var num = killNumShower.kill(dn);
            var dto = new KillOneDto (num,dn,new Pos(transform.position));
            post(dto);
            
        }
    }

    void syncKillNum(RemoteData rd)
    {
        var dto = rd.to<KillOneDto>();
        killNumShower.setKillInfo(dto.num,dto.dn);
        transform.position = dto.pos.toVector3(transform.position.y);
    }

    /// <summary>
    /// Real-player hits use fakePlayerInjuryRateByRealPlayer and all other sources use
    /// fakePlayerInjuryRate. With a rate of 0.5, f = 40 and hp = 100, the result is 20, and 80 is
    /// posted as the remaining hp.
    /// </summary>
    internal override float attckDamgeFunc(AttackInstance a, float f,float hp)
    {
        var type = TDSUtility.getUnitType(a.srcUnit);
        if (type == UnitType.SelfPlayer||type == UnitType.OpponentPlayer)
        {
            f *= ModeConfigs.i().config.fakePlayerInjuryRateByRealPlayer;
        }else
        {
            f *= ModeConfigs.i().config.fakePlayerInjuryRate;
        }
        postDamgeDto(hp-f);
        return f;
    }

    /// <summary>
    /// Runs on owner and remote copies alike, so each peer moves and fires from the last synced
    /// state.
    /// </summary>
    void FixedUpdate()
    {
        player().Move(moveV,false);
        fire();
    }

    internal void setFireCmd(bool shooting,Quaternion q)
    {
        this.rote = q;
        this.shooting = shooting;
        postFireCmd();
    }

    private void postFireCmd()
    {
        var dto = new FakePlayerFireDto();
        dto.q = new QuaternionDto (rote);
        dto.shooting = shooting;
        dto.score = score;
        dto.pos = new Pos(transform.position);
        post (dto);
    }


    /// <summary>
    /// Starts as a no-op so OnDestroy can call it without a null check.
    /// </summary>
    Action<AiFakePlayer> onFakePlayerDestory = a=>{};

    internal void setOnFakePlayerDestory(Action<AiFakePlayer> onFakePlayerDestory)
    {
        this.onFakePlayerDestory = onFakePlayerDestory;
    }

    private void fire()
    {
        // Only when CanFire returns 0 is the turret turned to rote and a shot fired.
        if (shooting&&player().CanFire() == 0)
        {
            player().turretObj.rotation = rote;
            player().FireWeapon();
        }
    }

    internal void setMoveV(Vector2 v)
    {
        this.moveV = v;
        postMoveVDto();
    }

    private void postMoveVDto()
    {
        var dto = new FakPlayerMoveDto();
        dto.pos = new Pos(transform.position);
        dto.moveTo = new Pos(moveV);
        post(dto);
    }

    /// <summary>
    /// Tags other than these three are ignored.
    /// </summary>
    internal override void onRemoteUpdate(RemoteData s)
    {
        var tag = TagF.parse(s.tag);
        switch(tag){
            case Tag.FakeAiMove:
                syncMove(s);
                break;
            case Tag.FakeAiFire:
                syncFire(s);
                break;
            case Tag.KillOne:
                syncKillNum(s);break;

        }
    }

    private void syncFire(RemoteData s)
    {
        var dto = s.to<FakePlayerFireDto>();
        // Takes the sender's x and z but keeps the local y before applying the new fire state.
        transform.position = dto.pos.toVector3(transform.position.y);
        this.shooting = dto.shooting;
        this.rote = dto.q.toQuaternion();
        this.score = dto.score;
    }

    private void syncMove(RemoteData s)
    {
        var dto = s.to<FakPlayerMoveDto>();
        transform.position = dto.pos.toVector3(transform.position.y);
        this.moveV = dto.moveTo.toVector2();
    }

    /// <summary>
    /// Extends the creation message with model bundle, weapon id, nickname and score.
    /// </summary>
    internal override CreateAiDto setupInitDto(CreateAiDto cad)
    {
        var dto = new FakeAiInitDto(cad);
        dto.mb = this.modelBundle;
        dto.wid = this.player().weaponID;
        dto.nickname = this.nickname;
        dto.score = this.score;
        return dto;
    }

    internal bool isOwner()
    {
        // False when there is no api; otherwise true only if meId equals creator.
        return api!=null&&api.meId.Equals(this.creator);
    }

    void OnDestroy()
    {
        onFakePlayerDestory(this);
    }
}
