// Stand-in for TDSTK's Unit, UnitType and TDSUtility (a top-down shooter toolkit): hit points,
// regeneration, damage through the attack-function chain, timed effects and death with its killer.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TDSTK
{
    public enum UnitType { SelfPlayer, OpponentPlayer, FakePlayer, Ai, AiFriend }

    public static class TDSUtility
    {
        // Players by their flags; other units (and no unit) are Ai, or AiFriend on the player layer.
        // Called on a unit as u.getUnitType(), also on a null killer.
        public static UnitType getUnitType(this Unit u)
        {
            var p = u as UnitPlayer;
            if (p != null) return p.playerSelf ? UnitType.SelfPlayer : p.aiControllered ? UnitType.FakePlayer : UnitType.OpponentPlayer;
            return u != null && u.gameObject.layer == TDS.GetLayerPlayer() ? UnitType.AiFriend : UnitType.Ai;
        }

        // An arena: all units fight each other, except the self player and its AI friends.
        internal static bool hostile(Unit a, Unit b)
        {
            return a != b && !(friendSide(a) && friendSide(b));
        }

        static bool friendSide(Unit u)
        {
            var t = getUnitType(u);
            return t == UnitType.SelfPlayer || t == UnitType.AiFriend;
        }
    }

    public class Unit : MonoBehaviour
    {
        public float hitPoint = 100;
        public float hitPointFull = 100;
        public float hpRegenRate;
        public bool stun;
        // Radius within which a shot line touches this unit (x/z plane).
        public float hitRadius = 1;
        public Transform thisT { get { return transform; } }

        class Active { public Effect e; public float start; public Unit src; }
        readonly List<Active> effects = new List<Active>();
        readonly List<Func<AttackInstance, float, float, float>> attackFuncs = new List<Func<AttackInstance, float, float, float>>();
        readonly List<Func<Effect, bool>> effectFuncs = new List<Func<Effect, bool>>();
        readonly List<Action<Unit>> destroyCbs = new List<Action<Unit>>();
        bool destroyed;

        // Each function gets the attack, the damage so far and the current hit points; it returns the damage.
        public void addAttckFunc(Func<AttackInstance, float, float, float> f) { attackFuncs.Add(f); }
        public void addOnEffectFunc(Func<Effect, bool> f) { effectFuncs.Add(f); }
        public void SetDestroyCallback(Action<Unit> cb) { destroyCbs.Add(cb); }
        public bool IsDestroyed() { return destroyed; }

        public void ApplyEffect(Effect e) { applyEffect(e, null); }

        // Applied only when every effect function agrees; the same ID replaces the running one. The
        // duration is read live, so a later change to e.duration counts.
        internal void applyEffect(Effect e, Unit src)
        {
            bool ok = true;
            foreach (var f in effectFuncs.ToArray()) ok &= f(e);
            if (!ok || destroyed) return;
            effects.RemoveAll(a => a.e.ID == e.ID);
            effects.Add(new Active { e = e, start = Time.time, src = src });
            if (e.stun) stun = true;
        }

        internal bool invincible() { return effects.Exists(a => a.e.invincible); }

        // Product of the running slow (or else amplify-damage) multipliers; 1 when none runs.
        internal float handlerMultiply(bool slow)
        {
            float m = 1;
            foreach (var a in effects)
            {
                var h = a.e.customHandler;
                if (slow && h is TargetSlowHandler) m *= ((TargetSlowHandler)h).multiply;
                if (!slow && h is AmplifyDamageHandler) m *= ((AmplifyDamageHandler)h).multiply;
            }
            return m;
        }

        // A hit: damage min-max with crit, amplified by curses, through every attack function in order.
        internal void ApplyAttack(AttackInstance a)
        {
            if (destroyed || invincible()) return;
            var s = a.aStats;
            float dmg = UnityEngine.Random.Range(s.damageMin, s.damageMax);
            if (UnityEngine.Random.value < s.critChance) dmg *= s.critMultiplier;
            dmg *= handlerMultiply(false);
            foreach (var f in attackFuncs.ToArray()) dmg = f(a, dmg, hitPoint);
            hitPoint -= dmg;
            if (hitPoint <= 0)
            {
                Destroyed(a.srcUnit);
                return;
            }
            if (a.effectID >= 0)
            {
                var e = EffectDB.CloneItem(EffectDB.GetEffectIndex(a.effectID));
                if (a.effectSetuper != null) e = a.effectSetuper(e);
                applyEffect(e, a.srcUnit);
            }
        }

        protected virtual void Update()
        {
            if (destroyed) return;
            float dt = Time.deltaTime;
            Unit src = null;
            for (int i = effects.Count - 1; i >= 0; i--)
            {
                var a = effects[i];
                float r = a.e.restoreHitPoint;
                if (r > 0 || (r < 0 && !invincible()))
                {
                    hitPoint = Mathf.Min(hitPointFull, hitPoint + r * dt);
                    if (r < 0) src = a.src;
                }
                if (Time.time - a.start >= a.e.duration)
                {
                    effects.RemoveAt(i);
                    if (a.e.stun) stun = effects.Exists(x => x.e.stun);
                }
            }
            if (hitPoint <= 0)
            {
                Destroyed(src);
                return;
            }
            if (hpRegenRate > 0 && hitPoint < hitPointFull) hitPoint = Mathf.Min(hitPointFull, hitPoint + hpRegenRate * dt);
        }

        // Runs once: every destroy callback gets the killer, the killer hears of the kill, an item may
        // drop, the self player's death ends the game, and the unit leaves the scene.
        public void Destroyed(Unit killer = null)
        {
            if (destroyed) return;
            destroyed = true;
            foreach (var cb in destroyCbs.ToArray()) cb(killer);
            var kp = killer as UnitPlayer;
            if (kp != null && kp.onKillOneCb != null) kp.onKillOneCb(this);
            var spawner = FindObjectOfType<CollectibleSpawner>();
            if (spawner != null) spawner.drop(this);
            if (this.getUnitType() == UnitType.SelfPlayer) GameControl.gameOver();
            gameObject.SetActive(false);
        }
    }
}
