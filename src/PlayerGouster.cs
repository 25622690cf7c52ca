/*
 * Switches the local player between states by setting stun, firing, AI findability, the collider
 * and mesh visibility together. The states are live, a hidden fixed ghost, a visible moving ghost,
 * and a stone state that also applies an invincibility effect.
 */
using System;
using TDSTK;
using UnityEngine;

public class PlayerGouster {

    TDSTK.UnitPlayer player;
    Collider collider;

    public PlayerGouster(TDSTK.UnitPlayer localPlayer) {
        this.player = localPlayer;
        collider = player.GetComponent<Collider>();
    }


    static int INVINCIBLE_ID = 9;

    public void setLive() {
        try {
            player.stun = false;
            player.EnableFire();
            player.aiFindble = true;
            collider.enabled = true;
            setTransparent(true);
        } catch (Exception) {

        }
    }


    public void setFixedGoust() {
        try {
            player.stun = true;
            player.aiFindble = false;
            collider.enabled = false;
            setTransparent(false);
        } catch (Exception) {

        }
    }


    /// <summary>
    /// The flag is copied straight to each child MeshRenderer's enabled, so true shows the model
    /// and false hides it.
    /// </summary>
    void setTransparent(bool enabled) {
        MeshRenderer[] mrs = player.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer mr in mrs) {
            mr.enabled = enabled;
        }
    }

    public void setMoveedGoust() {
        player.stun = false;
        player.DisableFire();
        player.aiFindble = false;
        collider.enabled = false;
        setTransparent(true);
    }

    public float setStone(float time = -1) {
        player.stun = false;
        player.DisableFire();
        player.aiFindble = false;
        collider.enabled = true;
        setTransparent(true);

        return setInvincible(player, time);
    }


    /// <summary>
    /// Clones the effect found by INVINCIBLE_ID and applies it to p, then sets the clone's duration
    /// when time is non-negative; the return value is that clone's duration.
    /// </summary>
    public static float setInvincible(TDSTK.UnitPlayer p, float time = -1) {
        int t = TDSTK.EffectDB.GetEffectIndex(INVINCIBLE_ID);
        TDSTK.Effect e = TDSTK.EffectDB.CloneItem(t);
        p.ApplyEffect(e);
        e.duration = time < 0 ? e.duration : time;
        return e.duration;
    }
}
