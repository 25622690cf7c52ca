/*
 * Runs a newly joined local tank through its spawn protection. The constructor starts a coroutine
 * on GameManager that registers the tank, sets the game to Playing and keeps the tank stoned for
 * INVINCIBLE_TIME. Afterwards it hooks scoring and sets escble.
 */
using System.Collections;
using UnityEngine;
using RFNEet;
using System.Collections.Generic;

public class IntoInvincibleTask
{
	public static readonly float INVINCIBLE_TIME = 5f;
	private PlayerGouster pg;
	private GameManager gm;
	private SyncCenter sc;
	private LocalTank tank;

	internal IntoInvincibleTask (GameManager gm, SyncCenter sc, PlayerGouster pg, LocalTank lt)
	{
		this.sc = sc;
		this.gm = gm;
		this.pg = pg;
		this.tank = lt;
		this.gm.StartCoroutine (countDown ());
	}

	IEnumerator countDown ()
	{
		sc.localRepo.create (tank);
		gm.overlayManager.create<LocalPlayerOverlay> (tank.up);
        gm.status = GameStatus.Playing;
		// With 5 seconds, the wait splits into 1.25 s before the position shift and 3.75 s after
		// it.
		float orgStayT = INVINCIBLE_TIME * 0.25f;
		float lessT = INVINCIBLE_TIME * 0.75f;
		tank.stoned = true;
		pg.setStone (INVINCIBLE_TIME);
		yield return new WaitForSeconds (orgStayT);
        RandomPlaceBorner.shift();
        tank.onPlayShift();
		yield return new WaitForSeconds (lessT);
		pg.setLive ();
		tank.stoned = false;
		tank.initScore ();
		gm.escble = true;
	}
}
