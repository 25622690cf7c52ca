// Jobs 17, 19, 22 and 24 of the start issue: the game against the stand-in server (its account
// service, its version check, its room relay with a second client as a child process).
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TDSTK;
using UnityEngine;
using Xunit;

public class JobsOnline : World
{
    // Sends the command to the client every half second until what it printed since satisfies ok;
    // this game runs its frames meanwhile.
    bool ask(Child c, string command, Func<string, bool> ok, float seconds = 10)
    {
        int from = c.output.Length;
        int n = 0;
        c.send(command);
        return until(() =>
        {
            var o = c.output;
            if (ok(o.Substring(from))) return true;
            if (++n % 15 == 0)
            {
                from = o.Length;
                c.send(command);
            }
            return false;
        }, seconds);
    }

    static RemoteTank remote(string nickname) => UnityEngine.Object.FindObjectsOfType<RemoteTank>().FirstOrDefault(t => t.nickname == nickname);

    static void account(string password)
    {
        record.email = "me@example.com";
        record.password = password;
        RecordStoreUtils.getInstance().save(record);
    }

    // The account's record as the server keeps it (encrypted with its uid), or null.
    static string cloud(int port)
    {
        using (var http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + port) })
        {
            Func<string, object, JObject> post = (path, body) => JObject.Parse(http.PostAsync(path,
                new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result);
            var token = (string)post("/account/login", new { email = "me@example.com", password = "secret" })["token"];
            return (string)post("/account/sync?token=" + token, new { dataVersion = 0, uid = "" })["data"];
        }
    }

    // Job 17: with a wrong password the game asks for the Account scene and goes no further; with
    // the right one it signs in again and uploads a record the server lacks (NOT_CREATED); a new
    // device of the same account gets the server's newer copy (TOO_OLD).
    [Fact]
    public void CloudRecordFollowsTheServer()
    {
        int port = server("accounts=me@example.com:secret");
        start(GameMode.OnlineIO, port, () => account("wrong"));
        Assert.True(until(() => log.Contains("Scene 'Account' couldn't be loaded"), 5));
        wait(0.5f);
        Assert.Null(find("StartMenu"));
        Assert.Null(cloud(port));

        record.put("k", new TankRecord { name = "Cloudy" });
        account("secret");
        string uid = record.uid;
        var old = gm;
        GameControl.RestartScene();
        Assert.True(restarted(old));
        Assert.True(until(() => record.cloudBinded && cloud(port) != null, 5));
        Assert.Contains("Cloudy", GlobalMethod.decryptBase64(uid, cloud(port)));

        PlayerPrefs.DeleteAll();
        RecordStoreUtils.getInstance().removeData();
        RecordStoreUtils.getInstance().removeUid();
        account("secret");
        Assert.NotEqual(uid, record.uid);
        old = gm;
        GameControl.RestartScene();
        Assert.True(restarted(old));
        Assert.Equal(uid, record.uid);
        Assert.Equal("Cloudy", record.tankMap["k"].name);
        Assert.Contains("Cloudy", text("TankList"));
    }

    // Job 19: a server minimum above 3.03 brings the upgrade alert; confirming opens the store page
    // and quits.
    [Fact]
    public void OldVersionMustUpgrade()
    {
        start(GameMode.OnlineIO, server("minVersion=3.5"));
        Assert.True(menu());
        Assert.True(until(() => find("AlertDialog") != null, 3));
        Assert.Equal("A new version is out, please update", text("AlertText"));
        run("click AlertConfirm");
        Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.drabetix.xgunio", log);
        Assert.True(host.stopped);
    }

    // Job 22: at level 4 the tank evolves to its series' second model, here and on another client.
    [Fact]
    public void ModelEvolvesForEveryone()
    {
        int port = server();
        var b = client(port);
        start(GameMode.OnlineIO, port);
        Assert.True(menu() && create("Ann"));
        var model = self.GetComponent<ModelSetuper>();
        Assert.Equal("Scout1Turret(Clone)", model.head.name);
        Assert.True(ask(b, "units", o => Regex.IsMatch(o, "OpponentPlayer .* name=Ann .* model=Scout1Turret Scout1Body")));
        self.GainExp(600);
        Assert.Equal(4, self.progress.level);
        Assert.Equal(("Scout2Turret(Clone)", "Scout2Body(Clone)"), (model.head.name, model.body.name));
        Assert.True(ask(b, "units", o => Regex.IsMatch(o, "OpponentPlayer .* name=Ann .* model=Scout2Turret Scout2Body")));
    }

    // Job 24: two clients see each other's tank with its nickname (and the first one's fake
    // players), see it move; the killer gets its share; a client that quits leaves the other's view.
    [Fact]
    public void TwoClientsPlayTogether()
    {
        int port = server();
        start(GameMode.OnlineIO, port);
        Assert.True(menu() && create("Ann"));
        var b = client(port);
        Assert.True(until(() => b.output.Contains("ExternalCall onGameShowStartPage()"), 15));
        b.send("wait 0.5");
        b.send("type NameInput Bob");
        b.send("click CreateButton");
        Assert.True(until(() => remote("Bob") != null));
        Assert.True(ask(b, "units", o => Regex.IsMatch(o, "OpponentPlayer .* name=Ann ") && fakes.All(a => o.Contains(" name=" + a.nickname + " "))));

        wait(1.5f);
        var at = remote("Bob").transform.position;
        b.send("stick Joystick1 1 0");
        Assert.True(until(() => Vector3.Distance(remote("Bob").transform.position, at) > 2, 3));
        b.send("stick Joystick1 off");

        self.Destroyed(remote("Bob").up);
        Assert.True(ask(b, "units", o => Regex.IsMatch(o, "SelfPlayer .* name=Bob lv=1 exp=20 .* score=20 ")));

        var old = gm;
        GameControl.RestartScene();
        Assert.True(restarted(old) && until(() => remote("Bob") != null));
        b.send("quit");
        Assert.True(until(() => remote("Bob") == null, 5));
    }
}
