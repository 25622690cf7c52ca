/*
 * Drives the player's own tank as a local network object. It turns callbacks from UnitPlayer,
 * TBCAttr, ModelSetuper and KillNumShower into DTOs sent through post, builds the TankDto that
 * describes the tank to peers, and saves progress through RecordLoadSaver. Awake caches the
 * sibling components and init wires the callbacks. onLoaded, called at the end of
 * RecordLoadSaver.load, adds the kill counter; getTankDto reads that counter, so onLoaded must run
 * first. The stoned flag starts true and is cleared by IntoInvincibleTask.
 */
using System;
using System.Collections;
using RFNEet;
using TDSTK;
using UnityEngine;

public class LocalTank : LocalObject
{
    internal string nickname;
    public bool stoned = true;
    /// <summary>
    /// Lets onModelChange skip the first model notification.
    /// </summary>
    private bool _firstChangeModel = true;
    internal UnitPlayer up;
    internal string tankId;

    internal TBCAttr attr { get; private set; }
    private ModelSetuper modelSetup;
    private void Awake()
    {
        attr = GetComponent<TBCAttr>();
        modelSetup = GetComponent<ModelSetuper>();
        up = GetComponent<UnitPlayer>();
    }
    private LocalTankMovePoster ltmp;
    private LocalTankFirePoster ltfp;
    private KillExpHandler killExpHandler;
    internal void onPlayShift()
    {
        postPos(Tag.TankShift);
    }

    private void onScoreUpdate(int score)
    {
        ScoreUpdateDto sud = new ScoreUpdateDto(score);
        post(sud);
    }

    /// <summary>
    /// Must run after Awake, since it subscribes through the cached up, attr and modelSetup.
    /// Movement and firing go through the two poster objects, which drop repeated events.
    /// </summary>
    public void init()
    {
        modelSetup.onModelChange = onModelChange;
        ltmp = new LocalTankMovePoster(this);
        ltfp = new LocalTankFirePoster(this);
        killExpHandler = new KillExpHandler(up, this);
        up.moveCb += ltmp.onMove;
        up.stopMoveCb += ltmp.onStopMove;
        up.addOnEffectFunc(onEffectFunc);
        up.fireCb = ltfp;
        up.switchWeaponCb += onSwitchWeapon;
        up.SetDestroyCallback(killExpHandler.onDestroyByPlayer);
        attr.onAttrPlusCb = onAttrPlusCb;
        up.applyExplosionForceCb = (a, b, c) =>
        {
            StartCoroutine(onApplyExplosionForceCb());
        };
        up.addOnLevelUpCb((l) =>
        {
            GameManager.getInstance().recordLoadSaver.save(this);
        });
        // Scales gained experience by the mode's rate and truncates. For example, 15 exp at rate
        // 1.5 gives 22.5, which becomes 22.
        up.onGainExpFunc = (e) =>
        {
            return (int)(e * ModeConfigs.i().config.gainExpRate);
        };
        // Suffixes the GameObject name with an underscore and the pid.
        name = name + "_" + pid;
    }

    KillNumShower killNumShower;

    internal void onLoaded()
    {
        killNumShower = this.gameObject.AddComponent<KillNumShower>();
        killNumShower.init(up, nickname, onKillNumPlus);
    }

    private bool onEffectFunc(Effect e)
    {
        if (e.stun)
        {
            EffectDto ed = new EffectDto();
            ed.id = e.ID;
            ed.pos = new Pos(transform.position);
        }
        return true;
    }

    internal void initScore()
    {
        FindObjectOfType<ScoreUI>().onScoreUpdate = onScoreUpdate;
    }

    /// <summary>
    /// The first notification only clears _firstChangeModel. Every later level change is posted
    /// with the tank's current position.
    /// </summary>
    private void onModelChange(int l)
    {
        if (!_firstChangeModel)
        {
            ModelChangeDto a = new ModelChangeDto();
            a.level = l;
            a.pos = new Pos(this.transform.position);
            this.post(a);
        }
        else
        {
            _firstChangeModel = false;
        }
    }

    internal void updateHpPercentage(float _lastHpPercentage)
    {
        HpUpdateDto hpUpdate = new HpUpdateDto();
        hpUpdate.p = _lastHpPercentage;
        hpUpdate.pos = new Pos(this.transform.position);
        post(hpUpdate);
    }

    IEnumerator onApplyExplosionForceCb()
    {
        // The position tagged ApplyAttack is posted 0.55 seconds after the explosion force
        // callback, not at once.
        yield return new WaitForSeconds(0.55f);
        postPos(Tag.ApplyAttack);
    }

    private void onAttrPlusCb(AttrType at, int v)
    {
        // Only types for which AttrTypeF.isSync is true are posted, so increases to Hp, Repair,
        // Def, ClipSize, AmmoCap and ReloadDuration stay local.
        if (AttrTypeF.i(at).isSync())
        {
            this.post(new PlusAttrDto(at, v));
        }
    }

    private void onSwitchWeapon(int wid)
    {
        SwitchWeaponDto sw = new SwitchWeaponDto(wid);
        post(sw);
    }

    private void onFireWeapon(Vector2 v)
    {
        Debug.Log("onFireWeapon=" + v);
        FireWeaponDto fw = new FireWeaponDto();
        fw.cursorPos = new Pos(v);
        fw.rotation = new QuaternionDto(up.turretObj.rotation);
        post(fw);
    }

    internal void postPos(Tag t)
    {
        var pd = new PosDto(transform.position);
        pd.tag = TagF.toString(t);
        this.post(pd);
    }

    /// <summary>
    /// Builds the full description peers need to recreate this tank, tagged NewTank. verifySelf
    /// runs first and may destroy the tank and close the SyncCenter. killNumShower must already
    /// exist from onLoaded.
    /// </summary>
    public TankDto getTankDto()
    {
        TankDto t = new TankDto();
        t.name = nickname;
        t.stoned = stoned;
        t.pos = new Pos(this.transform.position);
        t.weapon = up.weaponID;
        verifySelf(attr.getAttrMap());
        t.attr = attr.genPostMap();
        t.score = GameControl.GetScore();
        t.tag = TagF.toString(Tag.NewTank);
        t.seriesId = modelSetup.seriesId;
        t.modelLevel = modelSetup.lastModelSetLevel;
        t.paintId = modelSetup.paintId;
        t.killnum = killNumShower.killNum;
        t.killTimeleft = killNumShower.getTimeLeft();
        setup(t);
        return t;
    }

    /// <summary>
    /// Fails when GlobalMethod.reasonAttrMax rejects the attribute map for the current weapon, or
    /// when full or current hit points exceed the HP computed from attributes by more than 10. For
    /// example, with calcHp 200 and hitPointFull 215, 205 &gt; 200 fails. A failure deletes the
    /// saved tank, destroys the unit and closes the SyncCenter.
    /// </summary>
    private void verifySelf(System.Collections.Generic.Dictionary<AttrType, int> ar)
    {
        Action destroyAndClose = () =>
        {
            GameManager.getInstance().recordLoadSaver.delete(this);
            up.Destroyed(null);
            GameManager.getInstance().sc.close();
        };
        if (!GlobalMethod.reasonAttrMax(up.getCurrentWeapon().ID, ar))
        {
            destroyAndClose();
        }
        var hp = attr.calcHp();
        if ((up.hitPointFull - 10) > hp || (up.hitPoint - 10) > hp)
        {
            destroyAndClose();
        }

    }

    internal void postReadyDto()
    {
        TankDto t = getTankDto();
        post(t);
    }

    void OnCollisionEnter(Collision collision)
    {
        // Collisions with a collider named Environment are not reported; any other collision posts
        // the position tagged Collision.
        if (!"Environment".Equals(collision.collider.name))
        {
            postPos(Tag.Collision);
        }
    }

    internal override void onRemoved(RemoteData rd)
    {

    }

    internal override RemoteData genInitDto()
    {
        return getTankDto();
    }

    /// <summary>
    /// When RecordClouder.updateData returns false the record is saved locally. Exceptions are only
    /// logged, so destruction goes on.
    /// </summary>
    private void OnDestroy()
    {
        try
        {
            if (!RecordClouder.getInstance().updateData())
            {
                save();
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning(e);
        }
    }

    public void save()
    {
        GameManager.getInstance().recordLoadSaver.save(this);
    }

    internal void killOne(string deceased)
    {
        this.killNumShower.kill(deceased);
    }

    private void onKillNumPlus(int num, string deceased, Action playSound, Action killEffect)
    {
        // Puts the kill text 5 to 6 units above the tank, since Random.value lies between 0 and 1,
        // and offsets it by 1 on x and z.
        Vector3 abovePos = new Vector3(1, UnityEngine.Random.value + 5, 1);
        var killmsg = String.Format(Constant.I18N_KILL_ONE, num);
        new TextOverlay(this.transform.position + abovePos, killmsg, 1.5f).setDuration(1.5f).show();
        playSound();
        killEffect();
        var killone = new KillOneDto(num, deceased, new Pos(this.transform.position));
        this.post(killone);
    }

}
