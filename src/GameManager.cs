/*
 * Coordinates one match session and acts as the SyncHandler for the network layer. Awake collects
 * sibling components and hooks SyncCenter errors. Start asks BuffAndConnect for a room, then
 * initialises and connects SyncCenter, whose callbacks take snapshots of local state, create
 * remote objects and report when every peer is ready. status gates snapshots and Esc handling.
 * Update stretches the physics step on slow frames and restarts the scene when game time runs
 * ahead of the wall clock. Other scripts reach it through getInstance and subscribe to
 * onStartPlayeCb.
 */
using BestHTTP;
using Newtonsoft.Json;
using RFNEet;
using System;
using System.Collections;
using System.Collections.Generic;
using TDSTK;
using TDSTK_UI;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class GameManager : MonoBehaviour, SyncHandler
{
    /// <summary>
    /// Ticks per second for DateTime.ToFileTime, which counts 100-nanosecond intervals, so dividing
    /// a tick difference by this gives seconds.
    /// </summary>
    private static readonly float TIME_SCALE = 10000000;
    public UnitPlayer localPlayer;
    internal GameStatus status;
    private static GameManager instance;

    [Tooltip("/TDSTK/Resources/DB_TDSTK/DB_Effect")]
    private RemoteObjectCreater remoteObjectCreator;
    internal PlayerUiOverlayManager overlayManager;
    internal bool escble = false;
    private BuffAndConnect buffAndConnect;

    //exit
    private YesNoDialog ynDialog;
    private bool esced = false;


    /// <summary>
    /// Captured only while still unset, before Update starts rewriting Time.fixedDeltaTime, so
    /// later scene loads keep the real default step.
    /// </summary>
    internal static float originalFixedTime { get; private set; }

    /// <summary>
    /// Called when the ping result is not ok or when connection setup throws; it does nothing by
    /// default.
    /// </summary>
    internal Action<BuffAndConnect.PingBundle> onPingError = delegate
    {

    };
    public List<int> remoteBanEffectIds = new List<int>();
    public List<AudioClip> killSounds = new List<AudioClip>();
    public float giveOpponentExpWhenKilled = 0.2f;
    public float lostExpWhenKilled = 0.5f;
    /// <summary>
    /// File-time origin chosen so that origin plus Time.time in ticks equals wall time; -1 until
    /// monitorCheat first runs.
    /// </summary>
    private long realStartAt = -1;
    private Action onAllRemotePlayerReadyedCb = delegate { };
    public Action onStartPlayeCb = delegate { };

    void SyncHandler.onRemoteFirstSync(RemotePlayerRepo rpr, AllSyncData msg)
    {

    }

    internal SyncCenter sc { get; private set; }
    internal LocalTank localTank { get; private set; }
    internal RecordLoadSaver recordLoadSaver { get; private set; }

    void Awake()
    {
        instance = this;
        this.ynDialog = GameObject.FindObjectOfType<YesNoDialog>();
        if (this.enabled)
        {
            GUIAnimSystem.Instance.m_AutoAnimation = false;
        }
        this.buffAndConnect = this.GetComponent<BuffAndConnect>();
        overlayManager = UnityEngine.Object.FindObjectOfType<PlayerUiOverlayManager>();
        recordLoadSaver = this.GetComponent<RecordLoadSaver>();
        remoteObjectCreator = GetComponent<RemoteObjectCreater>();
        sc = GetComponent<SyncCenter>();
        sc.setErrorCb(onError);
        // LocalTank is added at runtime to the player object, so localPlayer must be assigned in
        // the inspector before Awake.
        localTank = this.localPlayer.gameObject.AddComponent<LocalTank>();
        if (originalFixedTime <= 0)
        {
            originalFixedTime = Time.fixedDeltaTime;
        }
    }

    // Use this for initialization
    void Start()
    {
        UIMainControl.getInstance().onPauseCb = onEscClick;

        JsWebglAPI.callOnLoaded();



        // Runs once BuffAndConnect has pinged the rooms. Analytics go out first whatever the
        // outcome. Only an ok result goes on to SyncCenter; a failed result, and any exception
        // during setup, go to onPingError.
        buffAndConnect.connect(delegate (BuffAndConnect.PingBundle r)
        {
            send2Ua(r);
            try
            {
                if (r.ok)
                {
                    Debug.Log(r.bestRoom.wsUrl + " connected");
                    sc.init(r.bestRoom.wsUrl, r.bestRoom.roomId, this, ModeConfigs.i().config.wsLocal);
                    sc.connect(onConnected);
                }
                else
                {
                    onPingError(r);
                }
            }
            catch (Exception)
            {
                onPingError(r);
            }


        });

    }

    private void send2Ua(BuffAndConnect.PingBundle pr)
    {
        try
        {
            #region
            var bestUrl = pr.bestRoom.wsUrl;
            var score = pr.score;
            var language = Application.systemLanguage.ToString();

            Analytics.CustomEvent("connectInfo", new Dictionary<string, object>()
        {
            { "bestUrl", bestUrl },
            { "score", score },
            { "language",language}
        });
            #endregion
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    // Update is called once per frame
    void Update()
    {
        var frameTime = Time.smoothDeltaTime;

        //set game not slow then 0.6
        if (frameTime * 0.6f < originalFixedTime)
        {
            Time.fixedDeltaTime = originalFixedTime;
        }
        else
        {
            Time.fixedDeltaTime = Time.smoothDeltaTime * 0.6f;
        }

        monitorCheat();
        detectOnExit();
    }


    /// <summary>
    /// Esc brings up the exit confirmation only outside active play; during play, Start wires the
    /// pause control to onEscClick instead.
    /// </summary>
    void detectOnExit()
    {
        if (Input.GetKeyUp(KeyCode.Escape) && this.status != GameStatus.Playing)
        {
            ynDialog.show("XGun.IO", LanguageIniter.getI18nText("Exit") + "?",
                (bool b) =>
                {
                    if (b)
                    {
                        Application.Quit();
                    }

                });
        }
    }

    /// <summary>
    /// Compares game time with wall-clock seconds counted from a fixed origin. The first call sets
    /// the origin so that both agree. Afterwards, if Time.time runs more than 1.7 s ahead, the
    /// penalty fires. For example, 100 wall seconds against Time.time 102 gives pass 2 and a
    /// restart.
    /// </summary>
    private void monitorCheat()
    {
        var now = DateTime.Now;
        if (realStartAt < 0)
        {
            realStartAt = now.ToFileTime() - (long)(Time.time * TIME_SCALE);
        }
        else
        {
            var real = (DateTime.Now.ToFileTime() - realStartAt) / TIME_SCALE;
            var pass = Time.time - real;
            if (pass > 1.7)
            {
                cheatPenalty();
            }
        }
    }

    private void cheatPenalty()
    {
        Debug.Log("cheated!!!");
        this.sc.close();
        GameControl.RestartScene();
    }



    /// <summary>
    /// waits until fps>27 (at most 12 seconds), then runs the callback
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    internal static IEnumerator buffFPSToConnect(Action a)
    {
        var wAt = Time.time;
        while (Time.time - wAt < 12)
        {
            yield return new WaitForSeconds(0.5f);
            // FPS is estimated from the smoothed frame time, so 0.033 s gives about 30 and ends
            // the wait; the callback runs exactly once, either way.
            float fps = 1f / Time.smoothDeltaTime;

            if (fps > 27)
            {
                break;
            }

        }
        a();
    }



    private void onConnected(LocalPlayerRepo lpr)
    {
        try
        {
            FindObjectOfType<DialogManager>().show();

            JsWebglAPI.callOnShowStartPage();
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }

    }



    private void onError(ErrorBundle error)
    {
        Debug.Log("onError=" + error);
        localTank.GetComponent<UnitPlayer>().Destroyed();

    }



    /// <summary>
    /// Builds the state this client sends to peers. The local tank is included only while playing.
    /// When hasCommData is set, every live shared AI and item adds its init message, while null
    /// entries and other shared types are skipped.
    /// </summary>
    public AllSyncData getCurrentInfoFunc(LocalPlayerRepo localRepo, bool hasCommData)
    {


        AllSyncData sdata = new AllSyncData();
        if (this.status == GameStatus.Playing)
        {

            TankDto dto = localTank.getTankDto();
            sdata.objectList.Add(dto);
        }


        if (hasCommData)
        {
            foreach (CommRemoteObject cro in sc.getCommRemoteRepo().objectMap.Values)
            {
                if (cro != null && cro.gameObject != null)
                {
                    if (cro is CommRemoteAi)
                    {
                        CommRemoteAi cai = (CommRemoteAi)cro;
                        sdata.commList.Add(cai.genInitDto());
                    }
                    else if (cro is CommRemoteItem)
                    {
                        CommRemoteItem citem = (CommRemoteItem)cro;
                        sdata.commList.Add(citem.genInitDto());
                    }

                }
            }
        }
        return sdata;
    }

    public void onSelfInRoom(LocalPlayerRepo lpr, Action inRoomMark)
    {
        lpr.inject(localTank);
        this.localTank.init();
        inRoomMark();
    }

    /// <summary>
    /// If every peer is already ready the callback runs at once; otherwise it waits for
    /// onAllRemotePlayerReadyed, so subscribers need not care about call order.
    /// </summary>
    public void setOnAllRemotePlayerReadyedCb(Action a)
    {
        if (status == GameStatus.AllRemotePlayerReadyed)
        {
            a();
        }
        else
        {
            onAllRemotePlayerReadyedCb += a;
        }


    }
    public void onAllRemotePlayerReadyed(LocalPlayerRepo localRepo)
    {
        Debug.Log("onAllRemotePlayerReadyed");

        status = GameStatus.AllRemotePlayerReadyed;
        onAllRemotePlayerReadyedCb();
    }

    /// <summary>
    /// Start-of-play subscribers such as ExpRewarder and GotExpButton run before the invincibility
    /// task is created.
    /// </summary>
    internal void startPlay(PlayerGouster pg)
    {
        this.onStartPlayeCb();
        new IntoInvincibleTask(this, sc, pg, localTank);
        JsWebglAPI.callOnStartPlay();
    }

    public RemoteObject onNewRemoteObjectCreated(RemotePlayerRepo rpr, RemoteData rd)
    {
        return remoteObjectCreator.onNewRemoteObjectCreated(rpr, rd);
    }

    public LocalObject handoverToMe(RemoteObject ro)
    {
        return null;
    }

    /// <summary>
    /// Any remote object except a tank may be handed to another client, while handoverToMe never
    /// takes one over.
    /// </summary>
    public bool handoverToOther(RemoteObject ro)
    {
        return !(ro is RemoteTank);
    }

    public void onClearClick()
    {
        PlayerPrefs.DeleteAll();

    }

    public static GameManager getInstance()
    {

        if (instance == null)
        {
            instance = GameObject.FindObjectOfType<GameManager>();
        }
        return instance;
    }

    /// <summary>
    /// Leaving mid-match restarts the scene only when SafetyExitAlert reports safe, and esced makes
    /// that happen once. Otherwise a warning appears above the player at a random height between 2
    /// and 3 units.
    /// </summary>
    internal void onEscClick()
    {
        if (status == GameStatus.Playing && escble)
        {
            if (SafetyExitAlert.getInstance().isSafe() && !esced)
            {
                esced = true;
                GameControl.RestartScene();
            }
            else
            {

                Vector3 upAdd = new Vector3(1, UnityEngine.Random.value + 2, 1);
                new TDSTK.TextOverlay(localPlayer.transform.position + upAdd, Constant.I18N_ULTB, 1).show();
            }
        }
    }

    internal void delayCloseConnect()
    {
        StartCoroutine(_delayCloseConnect());
    }

    IEnumerator _delayCloseConnect()
    {
        yield return new WaitForSeconds(1f);
        sc.close();
    }

    /// <summary>
    /// Destroys the local player when the connection closes, but only while it is still alive,
    /// active and enabled.
    /// </summary>
    public void onConnectedClose(string msg)
    {
        if (localPlayer != null && !localPlayer.IsDestroyed() && localPlayer.isActiveAndEnabled)
        {
            Debug.Log("force close " + msg);
            localPlayer.Destroyed();
        }
    }
}
