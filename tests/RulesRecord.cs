// Rules of the saved record: RecordStoreUtils' encrypted save and load, the 1 -> 2 -> 3 upgrade, the
// fallback from a broken record; SyncDataHandler's answers to the cloud's states and its relogin.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using State = XGunService.SyncPlayerData.State;

public class RulesRecord : RulesBase
{
    readonly RecordStoreUtils store = RecordStoreUtils.getInstance();

    public RulesRecord() => load();

    // Stored as the game stores it: schema version, uid and the record encrypted with the uid.
    static void stored(int schema, string uid, object record)
    {
        PlayerPrefs.SetString("Key_UID", uid);
        PlayerPrefs.SetString("Key_Record", GlobalMethod.encryptBase64(uid, JsonConvert.SerializeObject(record)));
        PlayerPrefs.SetInt("SchemaVersion", schema);
    }

    // A save writes the record encrypted with the uid (no plain text), counting the save; it loads back.
    [Fact]
    public void Save_is_encrypted_and_loads_back()
    {
        var r = RecordStoreUtils.getRecord();
        r.put("k1", new TankRecord { name = "Tiger", level = 3 });
        string e = store.save(r);
        Assert.Equal(e, PlayerPrefs.GetString("Key_Record"));
        Assert.DoesNotContain("Tiger", e);
        Assert.Equal(1, r.dataVersion);
        store.removeData();
        stored(3, r.uid, null);
        PlayerPrefs.SetString("Key_Record", e);
        var back = RecordStoreUtils.getRecord();
        Assert.NotSame(r, back);
        Assert.Equal(("Tiger", 3, 1), (back.tankMap["k1"].name, back.tankMap["k1"].level, back.dataVersion));
    }

    // A version-1 record goes through both steps: each tank's own fields kept, its points dropped.
    [Fact]
    public void Version_1_upgrades_to_3()
    {
        store.removeData();
        store.removeUid();
        var t1 = new TankRecord1 { id = "i", name = "Old", exp = 250, level = 2, seriesId = 1, weaponId = 4, paintId = 3 };
        t1.attrMap[AttrType1.Damage] = 2;
        stored(1, "U1", new Record1("U1") { tankMap = { ["k1"] = t1 } });
        var r = RecordStoreUtils.getRecord();
        var t = r.tankMap["k1"];
        Assert.Equal(("U1", "i", "Old", 250, 2, 1, 4, 3), (r.uid, t.id, t.name, t.exp, t.level, t.seriesId, t.weaponId, t.paintId));
        Assert.Empty(t.attrMap);
        // Saved, it is stamped with the current schema, so it is not upgraded again.
        store.save(r);
        Assert.Equal(RecordStoreUtils.SCHEMA_VERSION, PlayerPrefs.GetInt("SchemaVersion"));
    }

    // A record that can't be read gives a new empty one under the same uid, which the next save stores.
    [Fact]
    public void Broken_record_falls_back_to_a_new_one()
    {
        store.removeData();
        store.removeUid();
        stored(3, "U2", null);
        PlayerPrefs.SetString("Key_Record", "not a record");
        var r = RecordStoreUtils.getRecord();
        Assert.Equal((0, RecordStoreUtils.SCHEMA_VERSION, "U2"), (r.tankMap.Count, r.version, r.uid));
        store.save(r);
        Assert.Equal("U2", JsonConvert.DeserializeObject<Record>(GlobalMethod.decryptBase64("U2", PlayerPrefs.GetString("Key_Record"))).uid);
    }

    // The cloud's account service on loopback: sign-in answers loginOk, sync answers SYNCED.
    static FakeHttp account(bool loginOk = true)
    {
        onMain();
        var f = new FakeHttp(u => u.AbsolutePath == "/account/login" ? loginOk ? (200, "{\"token\":\"T1\"}") : (403, "{\"message\":\"no\"}")
            : u.AbsolutePath == "/account/sync" ? (200, "{\"state\":\"SYNCED\"}") : (200, "1"));
        XGunService.getInstance().port = f.port;
        var r = RecordStoreUtils.getRecord();
        (r.email, r.password, r.cloudBinded) = ("me@example.com", "secret", true);
        return f;
    }

    // TOO_NEW sends the local record up, NOT_CREATED makes the cloud copy, SYNCED does nothing; each
    // answer ends the sync once.
    [Theory]
    [InlineData(State.SYNCED, null)]
    [InlineData(State.TOO_NEW, "/account/update")]
    [InlineData(State.NOT_CREATED, "/account/create")]
    public void Sync_state_sends(State state, string path)
    {
        using var f = account();
        int done = 0, login = 0;
        new SyncDataHandler(RecordClouder.getInstance(), () => done++, () => login++).onOk(new XGunService.SyncPlayerData { state = state });
        Assert.Equal((1, 0), (done, login));
        until(() => f.got.Count > 0, path == null ? 0.5f : 10);
        Assert.Equal(path, f.got.Select(p => p.Split('?')[0]).SingleOrDefault());
    }

    // TOO_OLD replaces the local record with the cloud's, under the cloud's uid, upgraded from the
    // cloud's schema.
    [Theory]
    [InlineData(3)]
    [InlineData(1)]
    public void Sync_too_old_takes_the_cloud_record(int schema)
    {
        object cloud = schema == 1 ? new Record1("C1") { tankMap = { ["k9"] = new TankRecord1 { name = "Cloud" } } }
            : new Record(3, "C1") { tankMap = { ["k9"] = new TankRecord { name = "Cloud" } } };
        int done = 0;
        new SyncDataHandler(RecordClouder.getInstance(), () => done++, null).onOk(new XGunService.SyncPlayerData
        { state = State.TOO_OLD, uid = "C1", schemaVersion = schema, data = GlobalMethod.encryptBase64("C1", JsonConvert.SerializeObject(cloud)) });
        var r = RecordStoreUtils.getRecord();
        Assert.Equal(("C1", "Cloud", 1, 3), (r.uid, r.tankMap["k9"].name, done, r.version));
    }

    // A lost session signs in again and then syncs with the new token, ending once; a refused
    // sign-in opens the login page instead.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Relogin(bool loginOk)
    {
        using var f = account(loginOk);
        int done = 0, login = 0;
        new SyncDataHandler(RecordClouder.getInstance(), () => done++, () => login++).onNotLogin();
        until(() => done + login > 0);
        frames(0.5f, 1f / 30);
        Assert.Equal(loginOk ? (1, 0) : (0, 1), (done, login));
        Assert.Equal(loginOk, f.got.Contains("/account/sync?token=T1"));
    }
}
