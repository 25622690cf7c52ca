// Rules of the start-up calls: the ping bundle's room and round-trip scores and the choice among
// servers (BuffAndConnect), and AppVersionChecker's minimum version.
using System.Globalization;
using System.Linq;
using System.Web;
using UnityEngine;
using Xunit;

public class RulesNet : RulesBase
{
    static string rooms(string ts, int count, int max) =>
        "{\"timestamp\":\"" + ts + "\",\"list\":[{\"roomId\":\"R" + count + "\",\"currentCount\":" + count + ",\"maxPlayerCount\":" + max + "}]}";

    // Score: round trip in seconds x 150, plus the best room's: above 80% full 10 a player, else
    // its distance from half full; the chosen room gets the answering server's websocket address.
    [Theory]
    [InlineData(17, 170)]
    [InlineData(12, 2)]
    public void Ping_score(int players, float roomScore)
    {
        load();
        var ua = new GameObject("Server").AddComponent<URestApi>();
        (ua.host, ua.port) = ("ping.test", 9000);
        var pb = new BuffAndConnect.PingBundle(ua);
        pb.correct(10.5f, rooms("10", players, 20));
        Assert.Equal(0.5f * 150 + roomScore, pb.score, 2);
        Assert.Equal(("R" + players, "ws://ping.test:9000/rfws"), (pb.bestRoom.roomId, pb.bestRoom.wsUrl));
    }

    // connect pings every server and passes on the lowest score: an unanswered server, one whose
    // answer is no ping result and a crowded one lose to a half-full one listed after them.
    [Fact]
    public void Connect_chooses_the_best_server()
    {
        load();
        onMain();
        System.Func<int, FakeHttp> server = n => new FakeHttp(u => (200, rooms(HttpUtility.ParseQueryString(u.Query)["timestamp"], n, 20)));
        using FakeHttp crowded = server(19), half = server(10), odd = new FakeHttp(u => (200, "{}"));
        var bc = GameManager.getInstance().GetComponent<BuffAndConnect>();
        bc.rests.Clear();
        foreach (var port in new[] { freePort(), odd.port, crowded.port, half.port })
        {
            var ua = new GameObject("Server" + port).AddComponent<URestApi>();
            ua.port = port;
            bc.rests.Add(ua);
        }
        BuffAndConnect.PingBundle chosen = null;
        bc.connect(p => chosen = p);
        Assert.True(until(() => chosen != null));
        Assert.Equal("ws://127.0.0.1:" + half.port + "/rfws", chosen.bestRoom.wsUrl);
    }

    // An upgrade is asked for only when the app's version is below the server's Android minimum
    // (the other platforms' minimums are not read).
    [Theory]
    [InlineData(0, false)]
    [InlineData(0.01f, true)]
    public void Version_below_the_minimum_asks_for_an_upgrade(float above, bool upgrade)
    {
        using var f = new FakeHttp(u => (200, "{\"androidMinVersion\":" + (Constant.VERSION_NAME + above).ToString(CultureInfo.InvariantCulture)
            + ",\"iosMinVersion\":99,\"desktopMinVersion\":99}"));
        load(f.port);
        onMain();
        until(() => f.got.Contains("/init"));
        until(() => false, 0.3f);
        var alert = Object.FindObjectOfType<AlertDialog>();
        Assert.Equal(upgrade ? LanguageIniter.getI18nText("UpgradeNewVersion") : "", alert == null ? "" : alert.text.text);
    }
}
