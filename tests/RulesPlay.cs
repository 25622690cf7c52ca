// Rules of play on the scene's own objects: KillNumShower's streak window, cap and restore,
// EffectShower's showing after one of no time, a remote item on a pooled object, KillExpHandler's
// loss at death, ModelEvolutionTree.get, the Leaderboard's order and cut, and GameManager's
// speed-cheat bound.
using System.Collections.Generic;
using System.Linq;
using TDSTK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static AttrType;

public class RulesPlay : RulesBase
{
    UnitPlayer up;
    TBCAttr attr;

    void scene(bool quiet = true)
    {
        load(quiet: quiet);
        up = GameManager.getInstance().localPlayer;
        attr = up.GetComponent<TBCAttr>();
        up.SwitchWeapon(0);
    }

    // The streak counter as the local tank sets it up once its tank is loaded.
    KillNumShower shower()
    {
        scene();
        var k = up.gameObject.AddComponent<KillNumShower>();
        k.init(up, "me", null);
        return k;
    }

    // A kill within 15 s of the last one extends the streak; the streak ends 15 s after the last
    // kill and the next kill starts it anew.
    [Fact]
    public void Kill_streak_window()
    {
        var k = shower();
        k.kill("a");
        frames(14);
        Assert.Equal(2, k.kill("b"));
        frames(14);
        Assert.Equal(3, k.kill("c"));
        frames(15.5f);
        Assert.Equal(0, k.killNum);
        Assert.Equal(1, k.kill("d"));
    }

    // Past 6 kills the bonus and the streak effect stay at the sixth step.
    [Fact]
    public void Kill_streak_cap()
    {
        var k = shower();
        for (int i = 0; i < 8; i++) k.kill("x");
        Assert.Equal(8, k.killNum);
        Assert.Equal(6, attr.externalVal(Damage));
        frames(0.1f);
        Assert.Equal(new[] { "KillStreak6(Clone)" }, up.transform.children.Select(c => c.name).Where(n => n.StartsWith("KillStreak")));
    }

    // An effect shown for no time ends at once, so its next showing appears.
    [Fact]
    public void Effect_shown_after_one_of_no_time()
    {
        scene();
        var es = up.GetComponent<EffectShower>();
        es.showEffect(1001, 0);
        es.showEffect(1001, 5);
        frames(0.1f);
        Assert.Equal(new[] { "KillStreak1(Clone)" }, up.transform.children.Select(c => c.name).Where(n => n.StartsWith("KillStreak")));
    }

    // An item another client made, on an object back from the pool, has one item component: its own.
    [Fact]
    public void Remote_item_on_a_pooled_object()
    {
        scene();
        var items = Object.FindObjectOfType<ItemSyncManager>();
        var first = items.createItem(2, Vector3.zero);
        ObjectPoolManager.Unspawn(first.gameObject);
        var second = items.createItem(2, Vector3.zero);
        Assert.Same(first.gameObject, second.gameObject);
        frames(0.1f);
        Assert.Same(second, second.gameObject.GetComponents<CommRemoteItem>().Single());
    }

    // A streak restored with time left ends after that time; without, it gets a full window.
    [Fact]
    public void Kill_streak_restore()
    {
        var k = shower();
        k.setKillInfo(3, "x", 4);
        Assert.Equal(3, k.killNum);
        Assert.Equal(4, k.getTimeLeft(), 3);
        frames(4.5f);
        Assert.Equal(0, k.killNum);
        k.setKillInfo(2, "x");
        Assert.Equal(15, k.getTimeLeft(), 3);
    }

    // Dying in play after a recent hit costs half the level's span (level 4 spans 600-1000: 650
    // drops to 450, in level 3) and takes back the newest points down to level - 1, and the record
    // keeps the result; dying safe (not hit for the countdown) costs nothing.
    [Theory]
    [InlineData(false, 450, 3, 1)]
    [InlineData(true, 650, 4, 2)]
    public void Death_loses_exp_and_points(bool safe, int exp, int level, int points)
    {
        scene();
        var gm = GameManager.getInstance();
        RecordStoreUtils.getRecord().put("t1", new TankRecord
        {
            name = "Me", level = 4, exp = 650,
            attrMap = new Dictionary<AttrType, int> { [Damage] = 2, [Range] = 2 },
            attrHistory = new List<AttrType> { Damage, Range, Damage, Range },
        });
        gm.sc.init(null, "room", gm, true);
        gm.sc.connect(l => { });
        Object.FindObjectOfType<DialogManager>().hud.SetActive(true);
        gm.recordLoadSaver.load(up, "t1");
        gm.status = GameStatus.Playing;
        SafetyExitAlert.getInstance().GetComponent<Image>().fillAmount = safe ? 0 : 1;
        up.Destroyed(null);
        var t = RecordStoreUtils.getRecord().tankMap["t1"];
        Assert.Equal((exp, level), (t.exp, t.level));
        Assert.Equal((points, points), (t.attrMap[Damage], t.attrMap[Range]));
    }

    // The model set is the one with the highest required level not above the level, in whatever
    // order the series lists them (sets for 8, 4, 1 here).
    [Fact]
    public void Model_set_for_a_level()
    {
        scene();
        var tree = Object.FindObjectOfType<ModelEvolutionTree>();
        tree.modelSeries[0].list.Reverse();
        Assert.Null(tree.get(0, 0));
        Assert.Equal(4, tree.get(0, 7).requireLevel);
        Assert.Equal(8, tree.get(0, 30).requireLevel);
    }

    // The board lists the player and the fake players by score, highest first, cut to its rows.
    [Fact]
    public void Leaderboard_order_and_cut()
    {
        scene();
        var gm = GameManager.getInstance();
        gm.status = GameStatus.Playing;
        gm.localTank.nickname = "Me";
        GameControl.GainScore(10);
        var sp = FakePlayerSpawer.getInstance();
        foreach (var (n, s) in new[] { ("A", 5), ("B", 40), ("C", 25) })
            sp.createFake(new FakePlayerInfo { name = n, nickname = n, score = s, mb = new ModelBundle { mIdx = new ModelSetIdx { sid = 0, eId = 0 } } }, false);
        var hud = Object.FindObjectOfType<DialogManager>().hud;
        var board = hud.GetComponentInChildren<Leaderboard>(true);
        board.listCount = 3;
        hud.SetActive(true);
        frames(0.7f, 0.1f);
        Assert.Equal(new[] { "B 40", "C 25", "Me 10" }, board.GetComponentsInChildren<Text>().Select(t => t.text));
    }

    // Game time may run ahead of the wall clock by up to 1.7 s; beyond, the scene restarts. The
    // restarted scene counts from its own start, so the time already played is no cheat.
    [Fact]
    public void Speed_cheat_bound()
    {
        scene(quiet: false);
        var gm = GameManager.getInstance();
        PlayerLoop.RunFrame(1f / 30); // its first frame sets both clocks equal
        frames(1.3f);
        Assert.True(gm != null);
        frames(1f);
        Assert.True(gm == null);
        var restarted = GameManager.getInstance();
        until(() => false, 0.5f);
        Assert.True(restarted != null);
    }
}
