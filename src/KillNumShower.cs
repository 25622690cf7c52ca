/*
 * Tracks the local player's kill streak and its effects. kill extends the streak while the
 * previous kill is within Constant.CONTINUOUS_KILL_TIME and otherwise restarts it at 1. runKill
 * then hands off to onKilledCb or shows the effect, schedules onStopKill to zero the streak when
 * the window ends, and broadcasts the kill. Attribute bonuses come through TBCAttr.externalVal
 * from the current weapon's KillAttrValueDB, reloaded on every weapon switch. init must run before
 * any kill.
 */
using System;
using System.Collections;
using TDSTK;
using UnityEngine;

public class KillNumShower : MonoBehaviour
{
    private float lastKillAt;
    private UnitPlayer player;
    private TBCAttr attr;
    public OnKillHandler onKilledCb;
    internal int killNum { get; private set; }
    private EffectShower.Task lastTask;
    private EffectShower effectShower;
    private static readonly int PREFIX_NUM = 1000;

    private KillAttrValueDB killLeveAttr;

    internal void init(UnitPlayer player, string nickname, OnKillHandler onKilledCb)
    {
        this.player = player;
        this.nickname = nickname;
        attr = player.GetComponent<TBCAttr>();
        attr.externalVal = getKillAttrValue;
        effectShower = player.GetComponent<EffectShower>();
        this.onKilledCb = onKilledCb;
        player.switchWeaponCb += this.onWeaponSwitch;
        refleshKillAttrValueDB();
    }

    private void onWeaponSwitch(int wid)
    {
        refleshKillAttrValueDB();
    }

    private void refleshKillAttrValueDB()
    {
        killLeveAttr = KillAttrValueDB.getDB(player.getCurrentWeapon().weaponName);
    }


    internal float getTimeLeft()
    {
        return Constant.CONTINUOUS_KILL_TIME - (Time.time - this.lastKillAt);
    }

    /// <summary>
    /// Back-dates lastKillAt so that getTimeLeft returns exactly t at this moment.
    /// </summary>
    public void setTimeLeft(float t)
    {
        this.lastKillAt = Time.time - Constant.CONTINUOUS_KILL_TIME + t;
    }

    internal int kill(string deceased)
    {
        if (killNum > 0 && getTimeLeft() > 0)
        {
            killNum++;
        }
        else
        {
            killNum = 1;
        }


        lastKillAt = Time.time;
        runKill(deceased);
        return killNum;
    }

    /// <summary>
    /// Without a positive timeLeft, the full streak window restarts now.
    /// </summary>
    internal void setKillInfo(int num, string dn, float timeLeft = -99)
    {
        killNum = num;
        if (timeLeft > 0)
        {
            setTimeLeft(timeLeft);
        }
        else
        {
            lastKillAt = Time.time;
        }
        runKill(dn);

    }

    private void runKill(string deceased)
    {
        try
        {
            if (onKilledCb != null)
            {
                // The handler receives playSound and showKillEffect to call itself; with no
                // handler the effect shows directly.
                onKilledCb(killNum, deceased, playSound, showKillEffect);
            }
            else
            {
                showKillEffect();
            }

            attr.applyOrg();
            // Cancelling first leaves only one pending onStopKill, so each kill restarts the
            // window.
            CancelInvoke("onStopKill");
            Invoke("onStopKill", getTimeLeft());

            KillBroadcast.getInstance().broadcast(nickname, deceased, killNum);


        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    private string nickname;
    IEnumerator delayShowBroadcast(string deceased)
    {
        yield return new WaitForSeconds(1);

    }

    private void onStopKill()
    {
        killNum = 0;
        attr.applyOrg();
    }

    private int getKillAttrValue(AttrType at)
    {

        try
        {
            if (killLeveAttr != null)
            {
                // The streak is capped at Constant.MAX_CONTINIOUS_COUNT and mapped to a zero-based
                // row; with no streak the row is -1, which the table answers with 0.
                var cnt = killNum > Constant.MAX_CONTINIOUS_COUNT ? Constant.MAX_CONTINIOUS_COUNT : killNum;
                return killLeveAttr.getValue(cnt - 1, at);
            }
            else
            {
                return 0;
            }

        }
        catch (Exception e)
        {
            Debug.Log(e);
            return 0;
        }


    }

    private void showKillEffect()
    {
        if (lastTask != null)
        {
            effectShower.interrupt(this.lastTask.effectId);
            lastTask = null;
        }
        var cnt = killNum > Constant.MAX_CONTINIOUS_COUNT ? Constant.MAX_CONTINIOUS_COUNT : killNum;
        // Effect ids are the capped streak plus 1000, so a streak of 3 shows effect 1003, and any
        // earlier streak effect is interrupted first.
        int effId = cnt + PREFIX_NUM;
        lastTask = effectShower.showEffect(effId, getTimeLeft());
        lastTask.onFinishListener = (int i) =>
        {
            lastTask = null;
        };
    }

    void playSound()
    {
    }
}
