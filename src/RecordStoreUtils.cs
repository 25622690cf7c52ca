/*
 * Stores the app's one Record in PlayerPrefs through a single static instance. The JSON is
 * encrypted together with a uid, kept under KEY_RECORD and tagged with its schema version. load
 * caches the record; on first load it reads the stored version, deserializes the matching shape
 * and runs the Upgrade chain up to SCHEMA_VERSION, and any failure yields a fresh Record. save
 * writes back only that cached instance.
 */
using System;
using UnityEngine;
using UnityStomp;
public class RecordStoreUtils
{
    private RecordStoreUtils()
    { }

    private static RecordStoreUtils instance = new RecordStoreUtils();

    /// <summary>
    /// Raising this requires a matching case in getUpgrade and in loadByVersion.
    /// </summary>
    public static readonly int SCHEMA_VERSION = 3;

    private static readonly string KEY_SCHEMA_VERSION = "SchemaVersion";
    private static readonly string KEY_UID = "Key_UID";
    private static readonly string KEY_RECORD = "Key_Record";

    private string uid;
    private Record record;//系统只会存在一个record

    public static Record getRecord()
    {
        return instance.load();
    }

    /// <summary>
    /// Keeps the uid. With the schema key gone, GetInt returns 0, so the next load falls back to a
    /// fresh Record.
    /// </summary>
    public void removeData()
    {
        PlayerPrefs.DeleteKey(KEY_RECORD);
        PlayerPrefs.DeleteKey(KEY_SCHEMA_VERSION);
        record = null;
    }

    public Record setData(string uid, string source, int schemaVersion)
    {
        PlayerPrefs.SetString(KEY_UID, uid);
        this.uid = uid;
        // saveData stamps SCHEMA_VERSION, so the caller's schemaVersion must be written after it.
        // Clearing record then forces load to re-read and upgrade.
        saveData(source);
        // The source keeps its own schema, so load upgrades it.
        PlayerPrefs.SetInt(KEY_SCHEMA_VERSION, schemaVersion);
        this.record = null;
        return load();
    }

    public void removeUid()
    {
        uid = null;
        PlayerPrefs.DeleteKey(KEY_UID);
    }

    internal void setUid(string xGunUid)
    {
        this.uid = xGunUid;
        PlayerPrefs.SetString(KEY_UID, xGunUid);
    }

    public Record load()
    {
        if (record != null)
        {
            return record;
        }

        if (string.IsNullOrEmpty(uid))
        {
            initUid();
        }

        try
        {

            // A missing key gives 0, which loadByVersion rejects, so a first run lands in the
            // catch and creates a new Record.
            int lastVersion = PlayerPrefs.GetInt(KEY_SCHEMA_VERSION);
            record = loadAndUpgrade(lastVersion);
            if (record == null)
            {//对象不存在，创建新对象
                record = new Record(SCHEMA_VERSION, uid);
            }
            return record;
        }
        catch (Exception e)
        {
            Debug.Log(e);
            record = new Record(SCHEMA_VERSION, uid);
            return record;
        }
    }

    private Record loadAndUpgrade(int lastVersion)
    {
        System.Object rd = loadByVersion(lastVersion);

        // Each pass applies the upgrade for the current version. A stored 1 runs
        // Record1UpgradeRecord, then Record2UpgradeRecord, and ends at 3; a stored 3 runs none.
        for (; lastVersion < SCHEMA_VERSION; lastVersion++)
        {
            Upgrade upgrade = getUpgrade(lastVersion);
            rd = upgrade.upgrade(rd);
        }
        return (Record)rd;
    }

    private Upgrade getUpgrade(int version)
    {
        switch (version)
        {
            case 1:
                return new Record1UpgradeRecord();
            case 2:
                return new Record2UpgradeRecord();
            default:
                throw new NullReferenceException("not has this version " + version);
        }
    }

    private System.Object loadByVersion(int version)
    {
        string e = PlayerPrefs.GetString(KEY_RECORD);
        // Decryption is passed the same uid that encryptBase64 received on save, so the uid must
        // match the one in place when the record was written.
        string jsonStr = GlobalMethod.decryptBase64(uid, e);
        switch (version)
        {
            case 1:
                return Newtonsoft.Json.JsonConvert.DeserializeObject<Record1>(jsonStr);
            case 2:
            case 3:
                return Newtonsoft.Json.JsonConvert.DeserializeObject<Record>(jsonStr);
            default:
                throw new NullReferenceException("not has this version " + version);
        }
    }

    public string save(Record r)
    {
        // Only the cached instance may be saved, so a different Record object cannot overwrite it.
        if (r != record)
        {
            throw new Exception("not orginal record =" + r);
        }
        r.dataVersion++;
        String jsonStr = Newtonsoft.Json.JsonConvert.SerializeObject(r);
        String e = GlobalMethod.encryptBase64(uid, jsonStr);
        saveData(e);
        return e;

    }

    private void saveData(string e)
    {
        PlayerPrefs.SetString(KEY_RECORD, e);
        PlayerPrefs.SetInt(KEY_SCHEMA_VERSION, SCHEMA_VERSION);
    }
    private void initUid()
    {
        if (PlayerPrefs.HasKey(KEY_UID))
        {
            uid = PlayerPrefs.GetString(KEY_UID);
        }
        // Generates and stores a 12-character uid when none was saved or the saved one is empty.
        if (string.IsNullOrEmpty(uid))
        {
            uid = UidUtils.getRandomString(12);
            PlayerPrefs.SetString(KEY_UID, uid);
        }
    }

    public static RecordStoreUtils getInstance()
    {
        return instance;
    }
}
