/*
 * Handles mobile session tasks. It hides the banner ad, counts launches and shows a full-screen ad
 * on some of them, and falls back to single-player when a ping fails. It also closes the online
 * session when the app pauses. GameManager callbacks and the static TDS game-over event are hooked
 * in Start, and the event is unhooked in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using TDSTK;
using UnityEngine.UI;
using System;
using static BuffAndConnect;

public class MobileManager : MonoBehaviour
{
    GameManager gm;
    Admober admober;

    IEnumerator _waitAdTask;
    public Transform attrPluser;
    MobileModeLoader modeLoader;
    void Awake()
    {
        modeLoader = FindObjectOfType<MobileModeLoader>();
        this.attrPluser.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        this.admober = Admober.getInstance();
    }
    // Use this for initialization
    void Start()
    {
       this. admober.destoryBannerView();
        gm = GameManager.getInstance();
        gm.onStartPlayeCb += startPlay;
        gm.onPingError = onPingError;
        TDS.onGameOverE += onGameOver;
        showHelloAd();
    }

    static GameMode mode = GameMode.OnlineIO;
    /// <summary>
    /// A ping failure while wsLocal is set throws; otherwise the mode is saved as Single and the
    /// scene restarts.
    /// </summary>
    void onPingError(PingBundle pb)
    {
        if (ModeConfigs.i().config.wsLocal)
        {
            throw new Exception("this is imposible when local connect");
        }else
        {
            modeLoader.changeMode(GameMode.Single);
        }
        
    }
    /// <summary>
    /// The count is raised and saved on every launch; with a rate of 3, the 3rd, 6th and 9th
    /// launches show the ad. The coroutine is kept in _waitAdTask so startPlay can cancel it.
    /// </summary>
    private void showHelloAd()
    {
        RecordStoreUtils.getRecord().mobilePlayTimes++;
        Debug.Log("record.mobilePlayTimes=" + RecordStoreUtils.getRecord().mobilePlayTimes);
        if (RecordStoreUtils.getRecord().mobilePlayTimes % Constant.MOBILE_HELLO_AD_RATE == 0)
        {
            Debug.Log("show Ad");
            _waitAdTask = admober.waitShowFullScreen();
            StartCoroutine(_waitAdTask);
        }
        RecordStoreUtils.getInstance().save(RecordStoreUtils.getRecord());
    }

    void onGameOver(bool won)
    {
    }

    /// <summary>
    /// Cancels a pending ad when play begins and turns off smooth turret rotation.
    /// </summary>
    void startPlay()
    {
        this.admober.destoryBannerView();
        if (_waitAdTask != null)
        {
            StopCoroutine(_waitAdTask);
        }
        var player = gm.localPlayer;
        player.smoothTurretRotation = false;
    }

    void OnDestroy()
    {
        // TDS.onGameOverE is static, so without this the destroyed manager would stay subscribed.
        TDS.onGameOverE -= onGameOver;
        this.admober.destoryBannerView();
    }

    void OnApplicationPause(bool paused)
    {
        // Only in OnlineIO: pausing closes the connection and destroys the local player, if there
        // is one.
        if (paused&&ModeConfigs.i().config.mode == GameMode.OnlineIO)
        {
            GameManager.getInstance().sc.close();
            if (GameControl.GetPlayer() != null)
            {
                GameControl.GetPlayer().Destroyed(null);
            }

        }
    }
}
