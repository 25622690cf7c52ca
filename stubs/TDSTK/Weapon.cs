// Stand-in for TDSTK's Weapon, AttackStats and AttackInstance (a top-down shooter toolkit): a
// weapon's values as the scene sets them, and one shot's attack as it travels to its target.
using System;
using UnityEngine;

namespace TDSTK
{
    [Serializable]
    public class AttackStats
    {
        public float damageMin = 10;
        public float damageMax = 10;
        public float critChance;
        public float critMultiplier = 2;
        public float aoeRadius;
        public float homingScanSize;

        internal AttackStats clone() { return (AttackStats)MemberwiseClone(); }
    }

    public class AttackInstance
    {
        public Unit srcUnit;
        public AttackStats aStats;
        // Tunes the weapon's effect when the hit lands (TBCAttr).
        public Func<Effect, Effect> effectSetuper;
        internal int effectID = -1;
    }

    public class Weapon : MonoBehaviour
    {
        public int ID;
        public string weaponName;
        public float range = 20;
        public float cooldown = 0.3f;
        public float reloadDuration = 2;
        public float spreadAngle;
        public int clipSize = 10;
        // Ammo in reserve beyond the first clip.
        public int ammoCap = 1000;
        public int shootPointCount = 1;
        public int spread = 1;
        // Effect (EffectDB ID) applied by each hit; -1 for none.
        public int effectID = -1;
        public AttackStats aStats = new AttackStats();

        internal int clip = -1, ammo;
        internal bool reloading;
        internal float cooldownUntil, reloadUntil;

        public float GetRange() { return range; }
    }
}
