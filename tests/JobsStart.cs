// Jobs 1-9 and 13 of the start issue, each run from the host's start with typed input.
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TDSTK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class JobsStart : Play
{
    // Job 1: with the server up, the page hooks are called, the ping and the connection logged,
    // and a new player sees the creator with the start menu and the mode tabs.
    [Fact]
    public void StartShowsCreatorAfterPingAndConnection()
    {
        int port = server();
        start(GameMode.OnlineIO, port);
        Assert.True(startPage());
        Assert.NotNull(find("TankCreator"));
        Assert.Contains("ExternalCall onGameLoaded()", log);
        Assert.Contains("127.0.0.1:" + port + " OK", log);
        Assert.Contains("ws://127.0.0.1:" + port + "/rfws connected", log);
        Assert.Contains("ExternalCall onGameShowStartPage()", log);
        Assert.NotNull(find("StartMenu"));
        Assert.NotNull(find("OnlineTab"));
        Assert.NotNull(find("SingleTab"));
        Assert.Null(find("TankSelector"));
    }

    // Job 2: OnlineIO with no server: the game saves Single and restarts in it.
    [Fact]
    public void NoServerSwitchesToSingle()
    {
        start(GameMode.OnlineIO);
        var first = gm;
        Assert.True(until(() => gm != first && ModeConfigs.i().config.mode == GameMode.Single));
        Assert.Contains("\"KEY_MOBILE_MODE\":1", File.ReadAllText(prefs));
        Assert.True(startPage());
    }

    // The record as saved in the prefs file, decoded with the uid beside it.
    Record saved()
    {
        var p = JObject.Parse(File.ReadAllText(prefs));
        return JsonConvert.DeserializeObject<Record>(GlobalMethod.decryptBase64((string)p["Key_UID"], (string)p["Key_Record"]));
    }

    // Job 3: a new player names a tank (a non-ASCII letter shows '?'), picks series, weapon and
    // paint, and plays it; the prefs file holds it encrypted.
    [Fact]
    public void CreateTankAndPlayIt()
    {
        start();
        Assert.True(startPage());
        run("click NextSeries");
        run("click NextWeapon");
        run("click NextPaint");
        run("type NameInput T\u00e9st");
        Assert.Equal("T?st", find("NameInput").GetComponent<InputField>().text);
        Assert.Contains("ModelPreview: Tiger1Turret Tiger1Body Desert", screen);
        run("click CreateButton");
        Assert.True(until(() => gm.status == GameStatus.Playing));
        Assert.Equal("T?st", gm.localTank.nickname);
        Assert.Equal("Shot Cannon", self.getCurrentWeapon().weaponName);
        Assert.Contains("model=Tiger1Turret Tiger1Body Desert", run("units"));
        Assert.DoesNotContain("T?st", File.ReadAllText(prefs));
        var t = saved().tankMap.Values.Single();
        Assert.Equal(("T?st", 1, 1, 1), (t.name, t.seriesId, t.weaponId, t.paintId));
    }

    // Job 4: a player with two saved tanks selects the second, is asked before deleting it (no
    // keeps it, yes removes it), then plays the one left.
    [Fact]
    public void SelectDeleteAndPlaySavedTanks()
    {
        start(prepare: () =>
        {
            var r = RecordStoreUtils.getRecord();
            r.createTank(new TankRecord { name = "Alpha", weaponId = 0 });
            r.createTank(new TankRecord { name = "Bravo", weaponId = 3, level = 4 });
            RecordStoreUtils.getInstance().save(r);
        });
        Assert.True(startPage());
        Assert.NotNull(find("TankSelector"));
        run("send TankSelector select 1");
        Assert.Contains("> 1. Bravo Lv.4 Snipe Cannon", find("TankList").GetComponent<Text>().text);
        run("click DeleteButton");
        Assert.NotNull(find("YesNoDialog"));
        run("click NoButton");
        Assert.Equal(2, saved().tankMap.Count);
        run("click DeleteButton");
        run("click YesButton");
        Assert.Equal("Alpha", saved().tankMap.Values.Single().name);
        Assert.Equal("> 0. Alpha Lv.1 Machine Cannon", find("TankList").GetComponent<Text>().text.Trim());
        run("click PlayButton");
        Assert.True(until(() => gm.status == GameStatus.Playing));
        Assert.Equal("Alpha", gm.localTank.nickname);
    }

    // A hit of that much damage from src, as its weapon gives it.
    static AttackInstance hit(Unit src, float damage) =>
        new AttackInstance { srcUnit = src, aStats = new AttackStats { damageMin = damage, damageMax = damage } };

    static bool shown(string name) => find(name) != null;

    // The host's `units` line of the own tank (the first unit of the scene).
    string selfLine => run("units").Split('\n')[0];

    // Job 5: play starts 5 s invincible, moves the tank to a spawn point, shows its name overlay and
    // level, the move hint then the fire hint; the stick input comes with a stick weapon.
    [Fact]
    public void PlayStartsInvincibleWithHints()
    {
        start();
        Assert.True(create("Ace"));
        float t0 = Time.time;
        var attacker = fakes.First().player();
        self.ApplyAttack(hit(attacker, 100));
        Assert.Equal(self.hitPointFull, self.hitPoint);
        Assert.Contains("InvincibleShield", selfLine);
        var spawns = find("SpawnPoints").GetComponentsInChildren<Transform>().Select(t => t.position).ToList();
        wait(1.4f);
        Assert.Contains(self.transform.position, spawns);
        Assert.Equal("Ace", UnityEngine.Object.FindObjectOfType<LocalPlayerOverlay>().GetComponentInChildren<Text>().text);
        Assert.Equal("1", find("LevelText").GetComponent<Text>().text);
        Assert.NotNull(find("Inputer").GetComponent<MobileInputer>());
        Assert.Null(find("Inputer").GetComponent<MobileClickShootInputer>());
        Assert.True(shown("HintMove") && !shown("HintAim"));
        run("stick Joystick1 1 0");
        Assert.True(until(() => !shown("HintMove"), 1));
        run("stick Joystick1 off");
        Assert.True(until(() => shown("HintAim"), 1.5f));
        run("stick Joystick2 0 1");
        Assert.True(until(() => !shown("HintAim"), 1));
        run("stick Joystick2 off");
        Assert.True(until(() => !gm.localTank.stoned, 5));
        Assert.InRange(Time.time - t0, 4.8f, 5.3f);
        Assert.True(until(() => !selfLine.Contains("InvincibleShield"), 0.5f));
        self.ApplyAttack(hit(attacker, 10));
        Assert.True(self.hitPoint < self.hitPointFull);
    }

    // The fake players stop; one, frozen at the offset from the tank, is returned as a target.
    static UnitPlayer onlyTarget(float dx, float dz)
    {
        var all = fakes.ToList();
        foreach (var f in all.Skip(1)) f.gameObject.SetActive(false);
        all[0].enabled = false;
        all[0].GetComponent<FakePlayerDecider>().enabled = false;
        all[0].transform.position = self.transform.position + new Vector3(dx, 0, dz);
        return all[0].player();
    }

    // The turret points along that direction (within about a degree).
    static bool aimed(Vector3 to) => Vector3.Dot(self.turretObj.forward.normalized, to.normalized) > 0.9998f;

    // Job 6: twin sticks move, aim and fire, auto-aim turning to a unit near the aim; the reload
    // button; then a tap weapon (tap input, no aim stick) fires at the tapped point, each tap in any
    // frame, but not through the open attribute panel (top left, 640 x 360).
    [Fact]
    public void SticksAndTapsControlTheTank()
    {
        start();
        Assert.True(create());
        Assert.True(until(() => !gm.localTank.stoned, 6));
        var target = onlyTarget(3, 10);
        var p0 = self.transform.position;
        run("stick Joystick1 1 0");
        wait(0.5f);
        run("stick Joystick1 off");
        Assert.True(self.transform.position.x > p0.x + 1 && Mathf.Abs(self.transform.position.z - p0.z) < 0.01f);
        target.transform.position = self.transform.position + new Vector3(3, 0, 10);
        run("stick Joystick2 0 1");
        wait(0.5f);
        run("stick Joystick2 off");
        Assert.True(aimed(new Vector3(3, 0, 10)));
        Assert.True(target.hitPoint < target.hitPointFull);
        var w = self.getCurrentWeapon();
        Assert.True(w.clip < w.clipSize);
        Assert.False(self.Reloading());
        run("click ReloadButton");
        Assert.True(self.Reloading());

        start();
        Assert.True(startPage());
        run("click NextWeapon");
        run("click NextWeapon");
        Assert.True(create());
        Assert.Equal("Missile", self.getCurrentWeapon().weaponName);
        Assert.NotNull(find("Inputer").GetComponent<MobileClickShootInputer>());
        Assert.True(until(() => !gm.localTank.stoned, 6));
        Assert.False(shown("Joystick2"));
        w = self.getCurrentWeapon();
        self.GainExp(100);
        Assert.True(until(() => shown("AttrPluser"), 1));
        var r = self.turretObj.rotation;
        var clip = w.clip;
        run("tap 100 1000");
        wait(0.1f);
        Assert.Equal(r, self.turretObj.rotation);
        Assert.Equal(clip, w.clip);
        Assert.DoesNotContain("ArgumentOutOfRangeException", log);
        // A point 12 units toward the middle: off the panel.
        var p = self.transform.position;
        var to = new Vector3(p.x < 0 ? 12 : -12, 0, p.z > 0 ? -12 : 12);
        var sp = Camera.main.WorldToScreenPoint(p + to);
        run("tap " + sp.x + " " + sp.y);
        wait(0.1f);
        Assert.True(aimed(to));
        Assert.Equal(w.clipSize - 1, w.clip);
        // Each tap aims, also in frames shorter than a fixed step.
        run("speed 0.3");
        foreach (var d in new[] { new Vector3(0, 0, to.z), to, new Vector3(0, 0, to.z), to })
        {
            sp = Camera.main.WorldToScreenPoint(p + d);
            run("tap " + sp.x + " " + sp.y);
            wait(1f / 30);
            Assert.True(aimed(d));
        }
        run("speed 1");
    }

    // The host's name of the attribute panel's plus button for t ("PlusButton(Clone)#N").
    static string plusButton(AttrType t)
    {
        var l = UnityEngine.Object.FindObjectsOfType<Transform>().Select(x => x.gameObject).Where(g => g.name == "PlusButton(Clone)").ToList();
        return "PlusButton(Clone)#" + (l.FindIndex(g => g.GetComponent<AttrPlusButton>().type == t) + 1);
    }

    // Damage the tank takes from a hit of 100.
    static float damageOf100(Unit src)
    {
        float hp = self.hitPoint;
        self.ApplyAttack(hit(src, 100));
        return hp - self.hitPoint;
    }

    // Job 7: exp raises the level (saved at once), the panel lists what may rise with its skill
    // points, a plus click spends one and changes the stat; Def lowers the damage taken.
    [Fact]
    public void LevelsGivePointsToSpend()
    {
        start();
        Assert.True(create());
        Assert.True(until(() => !gm.localTank.stoned, 6));
        var src = fakes.First().player();
        Assert.Equal(100, damageOf100(src), 2);
        self.GainExp(300);
        Assert.Equal(3, saved().tankMap.Values.Single().level);
        Assert.True(until(() => find("LevelText").GetComponent<Text>().text == "3", 1.5f));
        Assert.Equal("skill points : 2", find("SkillPoints").GetComponent<Text>().text);
        var listed = UnityEngine.Object.FindObjectsOfType<AttrPlusButton>().Select(b => b.type).ToList();
        Assert.Equal(new[] { AttrType.Hp, AttrType.MoveSpeed, AttrType.Repair, AttrType.Def, AttrType.Damage }, listed.Take(5));
        float full = self.hitPointFull;
        run("click " + plusButton(AttrType.Hp));
        Assert.True(self.hitPointFull > full);
        Assert.Equal("skill points : 1", find("SkillPoints").GetComponent<Text>().text);
        run("click " + plusButton(AttrType.Def));
        Assert.False(shown("AttrPluser"));
        Assert.Equal(98.5f, damageOf100(src), 2);
        Assert.Equal(1, gm.localTank.attr.getValue(AttrType.Def, TBCAttr.ValueFilter.JustUserPlus));
    }

    // Job 8: two kills 1 s apart make a streak of 2: its overlay and broadcast line, its effect on
    // the tank, KillAttrValueDB's bonus points; the window runs 15 s from the last kill.
    [Fact]
    public void KillsWithinTheWindowMakeAStreak()
    {
        start();
        Assert.True(create("Ace"));
        var victims = fakes.Take(2).ToList();
        int hp = gm.localTank.attr.getValue(AttrType.Hp);
        victims[0].player().ApplyAttack(hit(self, 100000));
        Assert.Contains("TextOverlay:  1 kill ", log);
        wait(1);
        victims[1].player().ApplyAttack(hit(self, 100000));
        var streak = self.GetComponent<KillNumShower>();
        Assert.Equal(2, streak.killNum);
        Assert.InRange(streak.getTimeLeft(), 14.9f, 15);
        Assert.Contains("TextOverlay:  2 kill ", log);
        Assert.Contains("<color=#ffffffff> Ace </color> kill <color=#c0c0c0ff>" + victims[1].nickname + "</color>  <color=#00ffffff> 2 Kills </color>", log);
        Assert.Equal(hp + 2, gm.localTank.attr.getValue(AttrType.Hp));
        wait(0.1f);
        Assert.Contains("KillStreak2", selfLine);
        Assert.DoesNotContain("KillStreak1", selfLine);
    }

    // Job 13: Escape before play asks to exit and yes quits; in play a hit hides the restart button
    // for 10 s, and leaving meanwhile shows "Unable to leave the battle".
    [Fact]
    public void LeavingIsSafeOnlyAwayFromHits()
    {
        start();
        Assert.True(startPage());
        run("key Escape");
        wait(0.1f);
        Assert.Equal("Exit?", find("YesNoMessage").GetComponent<Text>().text);
        run("click YesButton");
        wait(0.1f);
        Assert.True(host.stopped);

        start();
        Assert.True(create());
        Assert.True(until(() => gm.escble, 6));
        var src = fakes.First().player();
        foreach (var f in fakes) f.gameObject.SetActive(false);
        Assert.Contains("RestartButton [button]", screen);
        self.ApplyAttack(hit(src, 10));
        Assert.DoesNotContain("RestartButton", screen);
        Assert.Contains("does not take clicks now", run("click RestartButton"));
        var first = gm;
        run("click PauseButton");
        wait(1);
        Assert.Contains("TextOverlay: Unable to leave the battle", log);
        Assert.Same(first, gm);
        // The countdown takes 0.02 of its fill each 0.2 s step (a step ends on the frame after).
        Assert.InRange(find("SafetyExitAlert").GetComponent<Image>().fillAmount, 0.88f, 0.94f);
    }

    // Job 9: a remote player kills the tank: the killer gets its share (a fifth of the level's
    // span), the victim loses half of it, the record is saved, the connection closes a second
    // later; the restart button, back once the hit's 10 s have passed, restarts.
    [Fact]
    public void DeathPaysTheKillerAndRestarts()
    {
        int port = server();
        var other = client(port);
        other.send("wait 3");
        other.send("type NameInput Killer");
        other.send("click CreateButton");
        start(GameMode.OnlineIO, port);
        Assert.True(create("Victim"));
        RemoteTank killer = null;
        Assert.True(until(() => (killer = UnityEngine.Object.FindObjectsOfType<RemoteTank>().FirstOrDefault(r => r.nickname == "Killer")) != null, 15));
        Assert.True(until(() => !gm.localTank.stoned, 6));
        self.GainExp(150);
        Assert.Equal(2, saved().tankMap.Values.Single().level);
        int at = log.Length;
        // Both may have spawned at one point: the victim's dropped item lands out of the killer's reach.
        self.transform.position = killer.transform.position + new Vector3(10, 0, 0);
        self.ApplyAttack(hit(killer.GetComponent<Unit>(), 100000));
        Assert.True(self.IsDestroyed());
        var t = saved().tankMap.Values.Single();
        Assert.Equal((1, 50), (t.level, t.exp));
        wait(0.5f);
        Assert.DoesNotContain("sync closed", log.Substring(at));
        wait(1);
        Assert.Contains("sync closed: ws://127.0.0.1:" + port, log.Substring(at));
        for (int i = 0; i < 10 && !other.output.Contains("name=Killer lv=1 exp=40 "); i++)
        {
            other.send("units");
            wait(0.3f);
        }
        Assert.Contains("name=Killer lv=1 exp=40 ", other.output);
        var first = gm;
        // The countdown's 50 steps of 0.2 s each end on the next frame: about 11.7 s at 30 frames a second.
        Assert.True(until(() => screen.Contains("RestartButton [button]"), 12));
        run("click RestartButton");
        Assert.True(until(() => gm != first));
        Assert.True(startPage());
        Assert.Contains("Victim Lv.1", find("TankList").GetComponent<Text>().text);
    }
}
