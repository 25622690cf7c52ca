/*
 * Shows a kill announcement above the local player through one shared instance that remembers the
 * last announcement.
 */
using System;
using TDSTK;
using UnityEngine;

public class KillBroadcast {

    private static KillBroadcast instance = new KillBroadcast();
    public static KillBroadcast getInstance()
    {
        return instance;
    }

 
    private string killer;
    private string deceased;
    private int killNum;
    private float lastAt;
    public void broadcast(string killer,string deceased,int killNum)
    {
        if (verify(killer, deceased, killNum))
        {
            this.killer = killer;
            this.deceased = deceased;
            this.killNum = killNum;
            this.lastAt = Time.time;
            show();
        }
    }

    private void show()
    {
        try
        {
            var up = GameControl.GetPlayer().transform;
            // The text floats 15 to 16 units above the player, stays at a fixed position and lasts
            // 3 seconds; failures such as a missing player are only logged.
            var upAdd = new Vector3(1, UnityEngine.Random.value + 15, 1);
            var text= string.Format(Constant.I18N_KILL_BROADCAST, killer, deceased, killNum);
            new TextOverlay(up.position + upAdd, text, Color.green,1.5f).setFixedPos(true).setDuration(3).show();
        }
        catch(Exception e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// The same killer and victim within 15 seconds are ignored; a different pair, or a gap over 15
    /// seconds, shows again.
    /// </summary>
    private bool verify(string k, string d, int kn)
    {
        return k != killer || d != deceased || ((Time.time - lastAt) > 15);
    }
}
