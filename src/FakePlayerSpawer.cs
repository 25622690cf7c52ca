using System.Collections;
using System.Collections.Generic;
using TDSTK;
using UnityEngine;
using UnityStomp;

/// <summary>
/// Spawns this client's fake players (always in Single mode, online only when this client is alone
/// in its room once everyone is ready), builds those other clients announce, and lists them all.
/// The owner replaces a destroyed one after respawnDelay seconds.
/// </summary>
public class FakePlayerSpawer : MonoBehaviour
{
    public AiFakePlayer fakePlayerPrefab;
    public int fakePlayerCount = 5;
    public float respawnDelay = 3f;
    internal List<AiFakePlayer> list = new List<AiFakePlayer>();

    static FakePlayerSpawer instance;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        GameManager.getInstance().setOnAllRemotePlayerReadyedCb(spawnOwn);
    }

    public static FakePlayerSpawer getInstance()
    {
        return instance;
    }

    private void spawnOwn()
    {
        var gm = GameManager.getInstance();
        if (ModeConfigs.i().config.mode == GameMode.Single || gm.sc.getRemoteRepos().Count == 0)
        {
            for (int i = 0; i < fakePlayerCount; i++)
            {
                spawn(false);
            }
        }
    }

    /// <summary>
    /// A random model, paint and weapon at a random spawn point, registered with this client as
    /// its creator.
    /// </summary>
    private void spawn(bool restarted)
    {
        var config = ModeConfigs.i().config;
        var info = new FakePlayerInfo();
        info.mb = fakePlayerPrefab.GetComponent<ModelSetuper>().getRandom();
        info.name = "FakePlayer_" + UidUtils.getRandomString(6);
        info.nickname = config.fakePlayerNameRandomed ? UidUtils.getRandomString(6) : config.fakePlayerName;
        info.vector3 = RandomPlaceBorner.getInstance().getRandomTransform().position;
        info.weaponId = Random.Range(0, fakePlayerPrefab.GetComponent<UnitPlayer>().weaponList.Count);
        var ai = createFake(info, restarted);
        GameManager.getInstance().sc.getCommRemoteRepo().create(ai);
    }

    /// <summary>
    /// A restarted fake player (one that spawns while the game is played) gets the spawn
    /// invincibility a player gets.
    /// </summary>
    internal AiFakePlayer createFake(FakePlayerInfo info, bool restarted)
    {
        var ai = Instantiate(fakePlayerPrefab);
        ai.name = info.name;
        ai.transform.position = info.vector3;
        ai.info = info;
        ai.restarted = restarted;
        ai.nickname = info.nickname;
        ai.score = info.score;
        ai.modelBundle = info.mb;
        ai.GetComponent<ModelSetuper>().change(info.mb);
        ai.init();
        ai.player().weaponID = info.weaponId;
        ai.setOnFakePlayerDestory(onFakePlayerDestory);
        list.Add(ai);
        GameManager.getInstance().overlayManager.create<FakePlayerOverlay>(ai.player());
        if (restarted)
        {
            PlayerGouster.setInvincible(ai.player(), IntoInvincibleTask.INVINCIBLE_TIME);
        }
        return ai;
    }

    private void onFakePlayerDestory(AiFakePlayer ai)
    {
        list.Remove(ai);
        if (ai.isOwner())
        {
            StartCoroutine(respawn());
        }
    }

    IEnumerator respawn()
    {
        yield return new WaitForSeconds(respawnDelay);
        spawn(true);
    }
}
