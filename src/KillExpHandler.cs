/*
 * Applies the penalties when the local player is killed. onDestroyByPlayer, while playing, gives
 * the killer a share of the current level's experience, takes experience and attribute points from
 * the player and saves the record. It always schedules the connection to close.
 */
using RFNEet;
using System;
using TDSTK;
using UnityEngine;

public class KillExpHandler
{
    private UnitPlayer selfPlayer;
    private LocalTank selfTank;
    private GameManager gm;
    internal KillExpHandler(UnitPlayer selfPlayer, LocalTank selfTank)
    {
        this.selfPlayer = selfPlayer;
        this.selfTank = selfTank;
        gm = GameManager.getInstance();
    }

    internal void onDestroyByPlayer(Unit winUP)
    {
        if (gm.status == GameStatus.Playing)
        {
            setupExp(winUP);
            this.gm.recordLoadSaver.save(selfTank);

        }
        gm.delayCloseConnect();

    }

    private void setupExp(Unit winUP)
    {

        int thisLevelExp = getCurrentLevelExp();

        UnitType ut = winUP.getUnitType();
        PlayerKilledDto stDesc = null;
        if (ut == UnitType.OpponentPlayer)
        {
            RemoteTank rt = winUP.GetComponent<RemoteTank>();
            if (rt != null)
            {
                Debug.Log("give him exp");
                stDesc = new PlayerKilledDto();
                stDesc.level = selfPlayer.progress.level;
                // For example, with 200 exp in the level and the default 0.2, the opponent gets
                // 40.
                stDesc.exp = (int)(thisLevelExp * gm.giveOpponentExpWhenKilled);
                stDesc.killer = rt.pid;
            }
        }


        // Sent for every death; stDesc stays null unless the killer is an opponent with a
        // RemoteTank.
        this.selfTank.postRemoveSelf(stDesc);



        setupLostExp(thisLevelExp);
    }

    /// <summary>
    /// Returns the experience span of the current level. At or past the last threshold it uses the
    /// previous level's span instead.
    /// </summary>
    private int getCurrentLevelExp()
    {
        int lvNum = selfPlayer.progress.level;
        PlayerProgression pp = selfPlayer.progress;
        if (lvNum < pp.stats.expThresholdList.Count)
        {
            int upTh = pp.GetCurrentLvllUpExp();
            int preTh = pp.GetPrevLvllUpExp();
            return upTh - preTh;
        }
        else
        {
            int upTh = pp.getLvllUpExp(lvNum - 1);
            int preTh = pp.getPrevLvllUpExp(lvNum - 1);
            return upTh - preTh;
        }




    }
    private void setupLostExp(int thisLevelEXP)
    {
        // Clamps the level to the last valid threshold index before anything else changes.
        if (selfPlayer.progress.level >= selfPlayer.progress.stats.expThresholdList.Count)
        {
            selfPlayer.progress.level = selfPlayer.progress.stats.expThresholdList.Count - 1;
        }
        if (SafetyExitAlert.getInstance().isSafe())
        {
            return;
        }
        else
        {
            selfPlayer.progress.exp -= (int)(thisLevelEXP * gm.lostExpWhenKilled);
            if (selfPlayer.progress.exp < 0)
            {
                selfPlayer.progress.exp = 0;
            }

            var lvlPr = selfPlayer.progress.GetCurrentLevelProgress();
            // Steps down a level while progress within it is negative, never below level 0. For
            // example, losing half of a 200 span takes 100 exp, which can drop the player a level.
            while (lvlPr < 0 && selfPlayer.progress.level >= 1)
            {
                selfPlayer.progress.level--;
                lvlPr = selfPlayer.progress.GetCurrentLevelProgress();

            }
            setupAttrPoint();

        }
    }

    private void setupAttrPoint()
    {
        int lvl = selfPlayer.progress.level - 1;
        // Takes back attribute points until the total is at most level minus one (none at level 1 or 0).
        while (selfTank.attr.getTotalPoint() > Mathf.Max(lvl, 0))
        {
            selfTank.attr.recoverAttr();
        }
    }
}
