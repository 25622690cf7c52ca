/// <summary>
/// Message kinds; TagF sends them as their number.
/// </summary>
public enum Tag
{
    NewTank, MoveTank, StopMove, FireWeapon, StopFire, SwtichWeapon, TankEffect, PlusAttr, HpUpdate,
    ModelChange, ScoreUpdate, KillOne, Killed, TankShift, ApplyAttack, Collision, PredictTankPos,
    ItemTouch, NewItem, NewAi, NewFakeAi, FakeAiMove, FakeAiFire, AiFire, AiDamge
}
