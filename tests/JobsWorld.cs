// Jobs 10-12, 14-16, 18, 20, 21, 23 and 25 of the start issue, each run from the host's start with
// typed input, read from the game's objects, the record and the prefs file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using RFNEet;
using TDSTK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public abstract class World : Play
{
    // The start menu once the game shows it (the pages hide in the scene's first frame).
    protected bool menu()
    {
        host.frame();
        if (!until(() => find("StartMenu") != null)) return false;
        wait(0.1f);
        return true;
    }

    // Plays a new tank until it is live (its 5 s of invincibility over).
    protected bool live(string name = "Ann") => menu() && create(name) && until(() => gm.escble, 7);

    protected static Record record => RecordStoreUtils.getRecord();
    protected string prefsText => File.ReadAllText(prefs);
    protected static string text(string name) => find(name).GetComponent<Text>().text;

    // A fake player (not one just respawned, still invincible) dx to the right of the player, the
    // others 25 away, out of the way.
    protected static AiFakePlayer beside(float dx)
    {
        var v = fakes.OrderBy(a => a.restarted).First();
        foreach (var a in fakes) a.transform.position = self.transform.position + (a == v ? new Vector3(dx, 0, 0) : new Vector3(0, 0, 25));
        return v;
    }

    // The scene was loaded again: the old game manager is gone and the menu shows anew.
    protected bool restarted(GameManager old, float seconds = 5) => until(() => old == null, seconds) && menu();
}

public class JobsWorld : World
{
    // Job 10: fake players appear at spawn points with nicknames and overlays, move and fire; one
    // the player shoots gives exp and score, and is replaced 3 s later.
    [Fact]
    public void FakePlayersFightAndAreReplaced()
    {
        start();
        Assert.True(menu());
        var spawns = find("SpawnPoints").GetComponentsInChildren<Transform>().Select(t => t.position).ToList();
        var f = fakes.ToList();
        Assert.Equal(4, f.Count);
        var overlays = UnityEngine.Object.FindObjectsOfType<FakePlayerOverlay>();
        foreach (var a in f)
        {
            Assert.Contains(a.info.vector3, spawns);
            Assert.Matches("^[A-Za-z0-9]{6}$", a.nickname);
            Assert.Contains(overlays, o => o.unit == a.player() && o.GetComponentInChildren<Text>().text == a.nickname);
        }
        var from = f.Select(a => a.transform.position).ToList();
        Assert.True(live());
        Assert.Contains(f, a => Vector3.Distance(a.transform.position, from[f.IndexOf(a)]) > 1);
        Assert.Contains(f, a => a.player().hitPoint < a.player().hitPointFull);

        var v = beside(6);
        v.player().hitPoint = 1;
        run("stick Joystick2 1 0");
        Assert.True(until(() => v.player().IsDestroyed(), 2));
        run("stick Joystick2 off");
        Assert.InRange(self.progress.exp, 10, 59);
        Assert.Equal(self.progress.exp, GameControl.GetScore());
        Assert.True(until(() => fakes.Count() == 4 && !fakes.Contains(v), 4));
    }

    // Job 11: a dying unit drops an item; the player drives onto it and gets it once; it leaves the
    // room's shared objects.
    [Fact]
    public void DroppedItemIsPickedUpOnce()
    {
        start();
        Assert.True(menu());
        UnityEngine.Object.FindObjectOfType<CollectibleSpawner>().itemList.RemoveAll(c => c.name != "ExpBox");
        Assert.True(live());
        var v = beside(3);
        v.player().Destroyed(self);
        var item = UnityEngine.Object.FindObjectOfType<Collectible>();
        Assert.Equal(v.transform.position, item.transform.position);
        var shared = gm.sc.getCommRemoteRepo().objectMap;
        var oid = item.GetComponent<CommRemoteItem>().oid;
        Assert.True(shared.ContainsKey(oid));
        int exp = self.progress.exp;

        run("stick Joystick1 1 0");
        Assert.True(until(() => !item.gameObject.activeSelf, 3));
        run("stick Joystick1 -1 0");
        wait(0.5f);
        run("stick Joystick1 off");
        Assert.Equal(exp + 100, self.progress.exp);
        Assert.False(shared.ContainsKey(oid));
        Assert.Null(UnityEngine.Object.FindObjectOfType<Collectible>());
    }

    // Job 12: the leaderboard lists the player and the fake players by score, highest first.
    [Fact]
    public void LeaderboardRanksByScore()
    {
        start();
        Assert.True(menu() && create("Ann"));
        var f = fakes.ToList();
        for (int i = 0; i < f.Count; i++) f[i].score = new[] { 5, 40, 25, 15 }[i];
        GameControl.GainScore(30);
        var rows = find("Leaderboard").GetComponentsInChildren<Text>();
        Func<List<string>> shown = () => rows.Select(r => r.text).Where(t => t != "").ToList();
        Func<List<string>> want = () => fakes.Select(a => (a.nickname, a.score)).Append(("Ann", GameControl.GetScore()))
            .OrderByDescending(r => r.Item2).Select(r => r.Item1 + " " + r.Item2).ToList();
        until(() => shown().SequenceEqual(want()), 5);
        Assert.Equal(want(), shown());
        Assert.Contains("Ann 30", shown());
    }

    // Job 14: game time running 3 times as fast as the wall clock is caught and the scene restarts.
    [Fact]
    public void SpeedHackRestartsTheScene()
    {
        start();
        Assert.True(menu());
        var old = gm;
        run("speed 3");
        Assert.True(until(() => old == null, 4));
        run("speed 1");
        Assert.Contains("cheated!!!", log);
        Assert.True(menu());
    }

    // Job 15: choosing the Single tab saves the mode and restarts the scene in it.
    [Fact]
    public void SingleTabSavesTheModeAndRestarts()
    {
        start(GameMode.OnlineIO, server());
        Assert.True(menu());
        Assert.Equal(GameMode.OnlineIO, ModeConfigs.i().config.mode);
        var old = gm;
        run("click SingleTab");
        Assert.True(restarted(old));
        Assert.Equal(GameMode.Single, ModeConfigs.i().config.mode);
        Assert.Contains("\"KEY_MOBILE_MODE\":1", prefsText);
        Assert.True(find("SingleTabMark").GetComponent<Image>().enabled);
        Assert.False(find("OnlineTabMark").GetComponent<Image>().enabled);
    }

    // Job 16: the second launch shows the interstitial; the reward button plays an ad, counts a
    // reward and restarts (a skipped ad counts none), counts down 10 minutes, and the next play pays
    // 1000 exp.
    [Fact]
    public void AdsInterstitialAndReward()
    {
        start();
        Assert.True(menu());
        Assert.Equal(1, record.mobilePlayTimes);
        Assert.DoesNotContain("interstitial ad shown", log);
        var old = gm;
        // The button takes clicks once an ad is ready (the ad service needs a moment after its start).
        Assert.True(until(() => find("RewardButton").GetComponent<Button>().enabled, 4));
        UnityEngine.Advertisements.Advertisement.result = UnityEngine.Advertisements.ShowResult.Skipped;
        try { run("click RewardButton"); }
        finally { UnityEngine.Advertisements.Advertisement.result = UnityEngine.Advertisements.ShowResult.Finished; }
        wait(0.1f);
        Assert.Equal((0, old), (record.expReward, gm));
        run("click RewardButton");
        Assert.Contains("Advertisement rewardedVideoZone", log);
        Assert.True(restarted(old));
        Assert.Equal(2, record.mobilePlayTimes);
        Assert.Contains("interstitial ad shown", log);
        Assert.Equal(1, record.expReward);
        Assert.Matches("^9:5[0-9]$", text("RewardText"));
        Assert.False(find("RewardButton").GetComponent<Button>().interactable);
        Assert.True(create());
        Assert.Equal(1000, self.progress.exp);
        Assert.Equal(0, record.expReward);
    }

    // Job 18: a schema-2 record in the prefs is upgraded on load with its tanks and counts, saved
    // encrypted as schema 3, and its tank plays.
    [Fact]
    public void OldRecordIsUpgradedOnLoad()
    {
        start(prepare: () =>
        {
            var old = new Record(2, "U18") { dataVersion = 7, mobilePlayTimes = 4, tankMap = { ["k"] = new TankRecord { name = "Oldie", level = 3, weaponId = 3, seriesId = 1 } } };
            PlayerPrefs.SetString("Key_UID", "U18");
            PlayerPrefs.SetString("Key_Record", GlobalMethod.encryptBase64("U18", JsonConvert.SerializeObject(old)));
            PlayerPrefs.SetInt("SchemaVersion", 2);
        });
        Assert.True(menu());
        Assert.Contains("Oldie Lv.3 Snipe Cannon", text("TankList"));
        var p = JsonConvert.DeserializeObject<Dictionary<string, object>>(prefsText);
        Assert.Equal(3L, p["SchemaVersion"]);
        Assert.DoesNotContain("Oldie", prefsText);
        var saved = JsonConvert.DeserializeObject<Record>(GlobalMethod.decryptBase64("U18", (string)p["Key_Record"]));
        Assert.Equal(("Oldie", 3, 5), (saved.tankMap["k"].name, saved.version, saved.mobilePlayTimes));
        Assert.True(saved.dataVersion > 7);
        run("click PlayButton");
        Assert.True(until(() => gm.status == GameStatus.Playing));
        Assert.Equal(("Oldie", 3, "Snipe Cannon"), (gm.localTank.nickname, self.progress.level, self.getCurrentWeapon().weaponName));
    }

    // Job 20: with LANGUAGE=ChineseTraditional the start page shows the Traditional Chinese terms,
    // with ChineseSimplified the Simplified ones.
    [Fact]
    public void ChineseTraditionalTexts()
    {
        Environment.SetEnvironmentVariable("LANGUAGE", "ChineseTraditional");
        try
        {
            start();
            Assert.True(menu());
            Assert.Equal("建立坦克", text("CreatorTitle"));
            Assert.Equal("單機", text("SingleTabLabel"));
            Assert.Equal("建立", text("CreateButtonLabel"));
            Environment.SetEnvironmentVariable("LANGUAGE", "ChineseSimplified");
            start();
            Assert.True(menu());
            Assert.Equal("创建坦克", text("CreatorTitle"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("LANGUAGE", null);
        }
    }

    // Job 21: the share button requests Android's share intent with the store link; about opens
    // the about page.
    [Fact]
    public void ShareAndAboutButtons()
    {
        start();
        Assert.True(menu());
        run("click ShareButton");
        Assert.Contains("AndroidJava android.content.Intent.setAction(android.content.Intent.ACTION_SEND)", log);
        Assert.Contains("AndroidJava android.content.Intent.setType(text/plain)", log);
        Assert.Contains("putExtra(android.content.Intent.EXTRA_TEXT, https://play.google.com/store/apps/details?id=com.drabetix.xgunio)", log);
        Assert.Contains("AndroidJava currentActivity.startActivity(", log);
        run("click AboutButton");
        Assert.Contains("OpenURL http://game.example", log);
    }

    // Job 23: a remote tank with points above its weapon's maximum is refused; an own tank above the
    // rules is deleted from the record and disconnected when it plays.
    [Fact]
    public void TamperedTanksAreRefused()
    {
        string key = null;
        start(prepare: () =>
        {
            key = record.createTank(new TankRecord { name = "Cheat", attrMap = { [AttrType.Hp] = 15 } });
            RecordStoreUtils.getInstance().save(record);
        });
        Assert.True(menu());
        Func<int, RemoteObject> remote = points =>
        {
            var d = new TankDto { name = "Remote", tag = TagF.toString(Tag.NewTank), attr = { [AttrType.Damage] = points } };
            return gm.onNewRemoteObjectCreated(new RemotePlayerRepo(), new RemoteData { tag = d.tag, source = JsonConvert.SerializeObject(d) });
        };
        Assert.Null(remote(11));
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<RemoteTank>(), t => !t.up.IsDestroyed());
        Assert.IsType<RemoteTank>(remote(10));

        run("click PlayButton");
        Assert.True(until(() => self.IsDestroyed(), 3));
        Assert.False(record.tankMap.ContainsKey(key));
        Assert.Contains("sync closed: local room", log);
    }

    // Job 25: the exit button removes itself here, the debug label shows the last tap's time, the
    // clear button empties the prefs, and the reload button swaps to its pressed sprite.
    [Fact]
    public void ClearDebugExitAndMobileButtons()
    {
        start();
        Assert.True(menu());
        Assert.Null(find("ExitButton"));
        Assert.DoesNotContain("ExitButton", screen);
        // Each tap shows, also in frames shorter than a fixed step.
        foreach (var speed in new[] { "1", "0.3", "0.3", "0.3", "0.3", "1" })
        {
            run("speed " + speed);
            run("tap 100 200");
            float at = Time.time;
            wait(1f / 30);
            Assert.InRange(float.Parse(find("DebugInput").GetComponent<GUIText>().text.Replace("button 0 up ", "")), at + 0.005f, at + 0.1f);
        }
        Assert.Contains("Key_Record", prefsText);
        run("click ClearButton");
        Assert.Equal("{}", prefsText);
        Assert.True(create());
        var img = find("ReloadButton").GetComponent<Image>();
        run("send ReloadButton onMouseEnter");
        Assert.Equal("reload_pressed", img.sprite.name);
        run("send ReloadButton onMouseExit");
        Assert.Equal("reload", img.sprite.name);
    }
}
