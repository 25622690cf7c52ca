// Stand-in for TDSTK's UnitPlayer, PlayerProgression, WeaponHandler and UnitPlayerFireCB (a top-down
// shooter toolkit): a player unit that moves within bounds, aims, fires its weapons and gains levels.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TDSTK
{
    // Adjusts the current weapon's values when they are used (TBCAttr).
    public interface WeaponHandler
    {
        float getSpreadAngle(float spreadAngle);
        float getReloadDuration(float reloadDuration);
        float getCoolDown(float coolDown);
        int getAmmoCap(int ammoCap);
        int getClipSize(int clipSize);
    }

    // Told of each shot the self player really fires, and when firing stops.
    public interface UnitPlayerFireCB
    {
        void fireWeapon(Vector2 cursorPos);
        void stopFire();
    }

    [Serializable]
    public class ProgressionStats
    {
        // Total exp at which level i ends (level i+1 begins); index 0 is the start of level 1.
        public List<int> expThresholdList = new List<int>();
    }

    [Serializable]
    public class PlayerProgression
    {
        public int level = 1;
        public int exp;
        public ProgressionStats stats = new ProgressionStats();

        public int getLvllUpExp(int lvl) { return stats.expThresholdList[lvl]; }
        public int getPrevLvllUpExp(int lvl) { return lvl > 0 ? stats.expThresholdList[lvl - 1] : 0; }
        public int GetCurrentLvllUpExp() { return getLvllUpExp(level); }
        public int GetPrevLvllUpExp() { return getPrevLvllUpExp(level); }

        // Progress within the current level (past the table, within the last level's span); negative
        // when exp is below the level's start.
        public float GetCurrentLevelProgress()
        {
            int l = Mathf.Min(level, stats.expThresholdList.Count - 1);
            int prev = getPrevLvllUpExp(l);
            return (exp - prev) / (float)(getLvllUpExp(l) - prev);
        }
    }

    public class UnitPlayer : Unit
    {
        public bool playerSelf;
        public bool aiControllered;
        public bool aiFindble = true;
        public List<Weapon> weaponList = new List<Weapon>();
        public int weaponID;
        public Transform turretObj;
        public bool enableTurretRotate = true;
        public bool smoothTurretRotation = true;
        public float moveSpeed = 5;
        public float moveSpeedScale = 1;
        public float minPosX = -50, maxPosX = 50, minPosZ = -50, maxPosZ = 50;
        public PlayerProgression progress = new PlayerProgression();

        public Action<int> switchWeaponCb;
        public Action<Vector2, bool> moveCb;
        public Action stopMoveCb;
        public UnitPlayerFireCB fireCb;
        public Func<int, int> onGainExpFunc;
        public Func<int, int> onShootPontFunc;
        public Func<int, int> onShootSpreadFunc;
        public Func<float, float> onShootAttackRangeFunc;
        public Func<AttackInstance, AttackInstance> onShootAtackFunc;
        public WeaponHandler weaponHandler;
        // Told when an area shot hits this unit: the attack, the blast centre and its radius.
        public Action<AttackInstance, Vector3, float> applyExplosionForceCb;
        public Action<Unit> onKillOneCb;
        Action<int> onLevelUp;
        bool fireEnabled = true;

        protected virtual void Awake()
        {
            if (turretObj == null) turretObj = transform;
        }

        public Weapon getCurrentWeapon() { return weaponList[weaponID]; }

        public void SwitchWeapon(int index)
        {
            weaponID = index;
            if (switchWeaponCb != null) switchWeaponCb(index);
        }

        public void setHitPointFull(float v) { hitPoint = hitPointFull = v; }

        // One fixed step on the x/z plane, kept within the bounds; nothing while stunned.
        public void Move(Vector2 direction, bool boosting)
        {
            if (IsDestroyed() || stun) return;
            var d = direction.magnitude > 1 ? direction.normalized : direction;
            var step = new Vector3(d.x, 0, d.y) * (moveSpeed * moveSpeedScale * handlerMultiply(true) * Time.fixedDeltaTime);
            var p = transform.position + step;
            transform.position = new Vector3(Mathf.Clamp(p.x, minPosX, maxPosX), p.y, Mathf.Clamp(p.z, minPosZ, maxPosZ));
            if (!enableTurretRotate && d != Vector2.zero) turretObj.rotation = Quaternion.LookRotation(new Vector3(d.x, 0, d.y));
            if (moveCb != null) moveCb(direction, boosting);
        }

        public void stopMove()
        {
            if (stopMoveCb != null) stopMoveCb();
        }

        // Turns the turret toward a stick direction (x, y on the ground plane).
        public void AimTurretDPad(Vector2 dir)
        {
            if (enableTurretRotate && dir != Vector2.zero) turretObj.rotation = Quaternion.LookRotation(new Vector3(dir.x, 0, dir.y));
        }

        // Turns the turret toward a screen point, seen from the player's own screen point.
        public void AimTurretMouse(Vector2 cursor)
        {
            var sp = Camera.main.WorldToScreenPoint(transform.position);
            AimTurretDPad(cursor - new Vector2(sp.x, sp.y));
        }

        public void EnableFire() { fireEnabled = true; }
        public void DisableFire() { fireEnabled = false; }

        // The game's units carry no abilities.
        public void FireAbility() { }
        public void FireAbilityAlt() { }

        // 0 = can fire; 1 destroyed or fire disabled, 2 stunned, 3 reloading, 4 out of ammo, 5 cooling down.
        public int CanFire() { return fireState(true); }

        int fireState(bool cooldown)
        {
            if (IsDestroyed() || !fireEnabled) return 1;
            if (stun) return 2;
            var w = loaded();
            if (w.reloading) return 3;
            if (w.clip <= 0) return 4;
            if (cooldown && Time.time < w.cooldownUntil) return 5;
            return 0;
        }

        // The current weapon, its clip and ammo filled on first use.
        Weapon loaded()
        {
            var w = getCurrentWeapon();
            if (w.clip < 0)
            {
                w.clip = clipSize(w);
                w.ammo = weaponHandler != null ? weaponHandler.getAmmoCap(w.ammoCap) : w.ammoCap;
            }
            return w;
        }

        int clipSize(Weapon w)
        {
            return weaponHandler != null ? weaponHandler.getClipSize(w.clipSize) : w.clipSize;
        }

        public void FireWeapon() { fire(null, true); }
        public void FireWeapon(Vector2 cursor) { fire(cursor, true); }
        public void FireWeaponNoCd(Vector2 cursor) { fire(cursor, false); }

        // One shot of the current weapon: shoot points x spread bullets fanned around the turret,
        // each hitting the first hostile unit in range; then clip, cooldown and the fire callback.
        void fire(Vector2? cursor, bool cooldown)
        {
            if (fireState(cooldown) != 0) return;
            var w = getCurrentWeapon();
            int points = Mathf.Max(1, onShootPontFunc != null ? onShootPontFunc(w.shootPointCount) : w.shootPointCount);
            int spread = Mathf.Max(1, onShootSpreadFunc != null ? onShootSpreadFunc(w.spread) : w.spread);
            float angle = weaponHandler != null ? weaponHandler.getSpreadAngle(w.spreadAngle) : w.spreadAngle;
            float range = onShootAttackRangeFunc != null ? onShootAttackRangeFunc(w.range) : w.range;
            var a = new AttackInstance { srcUnit = this, aStats = w.aStats.clone(), effectID = w.effectID };
            if (onShootAtackFunc != null) a = onShootAtackFunc(a);
            var fwd = turretObj.forward;
            fwd = new Vector3(fwd.x, 0, fwd.z).normalized;
            for (int p = 0; p < points; p++)
                for (int s = 0; s < spread; s++)
                    shoot(a, Quaternion.Euler(0, (s - (spread - 1) / 2f) * angle, 0) * fwd, range);
            w.clip--;
            w.cooldownUntil = Time.time + (weaponHandler != null ? weaponHandler.getCoolDown(w.cooldown) : w.cooldown);
            if (w.clip <= 0) Reload();
            if (fireCb != null)
            {
                if (cursor == null)
                {
                    var sp = Camera.main.WorldToScreenPoint(turretObj.position + fwd);
                    cursor = new Vector2(sp.x, sp.y);
                }
                fireCb.fireWeapon(cursor.Value);
            }
        }

        // The first hostile unit along dir within range (widened by homingScanSize) takes the hit;
        // with an aoeRadius every hostile unit within it of that one is hit too.
        void shoot(AttackInstance a, Vector3 dir, float range)
        {
            var o = transform.position;
            Unit first = null;
            float best = range;
            foreach (var u in FindObjectsOfType<Unit>())
            {
                if (!target(u)) continue;
                var d = u.transform.position - o;
                d.y = 0;
                float t = Vector3.Dot(d, dir);
                if (t < 0 || t > best || (d - dir * t).magnitude > u.hitRadius + a.aStats.homingScanSize) continue;
                first = u;
                best = t;
            }
            if (first == null) return;
            float aoe = a.aStats.aoeRadius;
            if (aoe <= 0)
            {
                first.ApplyAttack(a);
                return;
            }
            var c = first.transform.position;
            foreach (var u in FindObjectsOfType<Unit>())
            {
                if (!target(u) || Vector3.Distance(u.transform.position, c) > aoe) continue;
                var up = u as UnitPlayer;
                if (up != null && up.applyExplosionForceCb != null) up.applyExplosionForceCb(a, c, aoe);
                u.ApplyAttack(a);
            }
        }

        bool target(Unit u)
        {
            if (u.IsDestroyed() || !TDSUtility.hostile(this, u)) return false;
            var col = u.GetComponent<Collider>();
            return col == null || col.enabled;
        }

        public void Reload()
        {
            var w = loaded();
            int size = clipSize(w);
            if (w.reloading || w.ammo <= 0 || w.clip >= size) return;
            w.reloading = true;
            w.reloadUntil = Time.time + (weaponHandler != null ? weaponHandler.getReloadDuration(w.reloadDuration) : w.reloadDuration);
        }

        public bool Reloading() { return getCurrentWeapon().reloading; }

        protected override void Update()
        {
            base.Update();
            var w = weaponList.Count > weaponID ? getCurrentWeapon() : null;
            if (w != null && w.reloading && Time.time >= w.reloadUntil)
            {
                int size = clipSize(w);
                int take = Mathf.Min(size - w.clip, w.ammo);
                w.clip += take;
                w.ammo -= take;
                w.reloading = false;
            }
        }

        public void addOnLevelUpCb(Action<int> cb) { onLevelUp += cb; }

        // The amount goes through onGainExpFunc; each threshold reached raises the level and calls
        // every level-up callback with the new level.
        public void GainExp(int v)
        {
            if (onGainExpFunc != null) v = onGainExpFunc(v);
            progress.exp += v;
            var th = progress.stats.expThresholdList;
            while (progress.level < th.Count && progress.exp >= th[progress.level])
            {
                progress.level++;
                if (onLevelUp != null) onLevelUp(progress.level);
            }
        }
    }
}
