// Stand-in for TDSTK's Effect, its two custom handlers and EffectDB (a top-down shooter toolkit):
// effect data read from Resources/DB_TDSTK/DB_Effect.json and cloned for each use.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TDSTK
{
    // Damage taken is multiplied by multiply while the effect runs.
    public class AmplifyDamageHandler { public float multiply; }

    // Movement is multiplied by multiply while the effect runs.
    public class TargetSlowHandler { public float multiply; }

    [Serializable]
    public class Effect
    {
        public int ID;
        public string name;
        public float duration;
        public bool stun;
        // Hit points per second while it runs (negative: damage over time).
        public float restoreHitPoint;
        public bool invincible;
        // Data for customHandler: "AmplifyDamageHandler" or "TargetSlowHandler", with its multiply.
        public string customHandlerName;
        public float multiply;
        [NonSerialized] public object customHandler;

        internal Effect clone()
        {
            var e = (Effect)MemberwiseClone();
            if (customHandlerName == "AmplifyDamageHandler") e.customHandler = new AmplifyDamageHandler { multiply = multiply };
            else if (customHandlerName == "TargetSlowHandler") e.customHandler = new TargetSlowHandler { multiply = multiply };
            else e.customHandler = null;
            return e;
        }
    }

    public class EffectDB : MonoBehaviour
    {
        public List<Effect> effectList = new List<Effect>();
        static EffectDB db;

        static List<Effect> list()
        {
            if (db == null) db = Resources.Load<EffectDB>("DB_TDSTK/DB_Effect");
            return db.effectList;
        }

        // The list index of the effect with this ID, or -1.
        public static int GetEffectIndex(int id) { return list().FindIndex(e => e.ID == id); }

        public static Effect CloneItem(int index) { return list()[index].clone(); }
    }
}
