/*
 * On each game start, turns pending video rewards into experience for the local player and clears
 * them. For example, two stored rewards give 2 × Constant.REWARD_EXP. The record is saved on every
 * start, even when nothing was pending.
 */
using TDSTK;
using UnityEngine;

public class ExpRewarder : MonoBehaviour
{
    private UnitPlayer player;
    // Use this for initialization
    void Start()
    {
        player = GameManager.getInstance().localPlayer;
        GameManager.getInstance().onStartPlayeCb += onStartPlayer;
    }

    private void onStartPlayer()
    {
        if (RecordStoreUtils.getRecord().expReward > 0)
        {
            player.GainExp(RecordStoreUtils.getRecord().expReward * Constant.REWARD_EXP);
            RecordStoreUtils.getRecord().expReward = 0;
        }
        RecordStoreUtils.getInstance().save(RecordStoreUtils.getRecord());
    }


}
