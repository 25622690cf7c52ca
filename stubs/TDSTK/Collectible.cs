// Stand-in for TDSTK's Collectible, CollectibleSpawner and ObjectPoolManager (a top-down shooter
// toolkit): items dropped by dying units and picked up by the units that touch them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TDSTK
{
    public class Collectible : MonoBehaviour
    {
        public int ID;
        public int exp;
        public float hitPoint;
        public int score;
        // A unit within this distance (x/z plane) touches the item.
        public float radius = 1.5f;
        public float selfDestructDuration = 30;
        public Action<GameObject> onTouchEnter;
        // True keeps that object from triggering the item.
        public Func<GameObject, bool> triggerFiliter;
        readonly HashSet<GameObject> inside = new HashSet<GameObject>();

        void OnEnable() { inside.Clear(); }

        // A touch counts when a unit with an enabled collider comes within the radius, as a trigger's
        // enter does.
        void Update()
        {
            foreach (var u in FindObjectsOfType<Unit>())
            {
                if (!gameObject.activeSelf) return;
                var d = u.transform.position - transform.position;
                d.y = 0;
                var go = u.gameObject;
                var c = u.GetComponent<Collider>();
                if (u.IsDestroyed() || c == null || !c.enabled || d.magnitude > radius) inside.Remove(go);
                else if (inside.Add(go) && (triggerFiliter == null || !triggerFiliter(go)))
                {
                    if (onTouchEnter != null) onTouchEnter(go);
                    else triggerEnter(go);
                }
            }
        }

        // Gives the unit the item's exp, hit points (up to full) and, for the self player, score;
        // then the item goes back to the pool.
        public void triggerEnter(GameObject go)
        {
            var u = go.GetComponent<Unit>();
            if (u != null)
            {
                var p = u as UnitPlayer;
                if (p != null && exp != 0) p.GainExp(exp);
                if (hitPoint > 0) u.hitPoint = Mathf.Min(u.hitPointFull, u.hitPoint + hitPoint);
                if (score != 0 && u.getUnitType() == UnitType.SelfPlayer) GameControl.GainScore(score);
            }
            ObjectPoolManager.Unspawn(gameObject);
        }
    }

    public class CollectibleSpawner : MonoBehaviour
    {
        // Item templates, told apart by their ID.
        public List<Collectible> itemList = new List<Collectible>();
        // Chance that a dying unit drops a random item.
        public float dropChance = 0.5f;
        // Gets the item dropped by a dying unit; returns the item kept, or null.
        public Func<int, Collectible, Unit, Collectible> onSpawCb = (id, c, u) => c;

        public Collectible spawnItem(int id, Vector3 pos)
        {
            var t = itemList.Find(c => c.ID == id);
            return ObjectPoolManager.Spawn(t.gameObject, pos).GetComponent<Collectible>();
        }

        internal void drop(Unit u)
        {
            if (itemList.Count == 0 || UnityEngine.Random.value >= dropChance) return;
            int id = itemList[UnityEngine.Random.Range(0, itemList.Count)].ID;
            onSpawCb(id, spawnItem(id, u.transform.position), u);
        }
    }

    // Reuses objects put back with Unspawn for the next spawn of the same template.
    public static class ObjectPoolManager
    {
        static readonly Dictionary<GameObject, GameObject> templateOf = new Dictionary<GameObject, GameObject>();
        static readonly Dictionary<GameObject, List<GameObject>> free = new Dictionary<GameObject, List<GameObject>>();

        internal static GameObject Spawn(GameObject template, Vector3 pos)
        {
            List<GameObject> l;
            if (free.TryGetValue(template, out l))
            {
                l.RemoveAll(g => g == null);
                if (l.Count > 0)
                {
                    var g = l[0];
                    l.RemoveAt(0);
                    g.transform.position = pos;
                    g.SetActive(true);
                    return g;
                }
            }
            var n = UnityEngine.Object.Instantiate(template, pos, Quaternion.identity);
            templateOf[n] = template;
            return n;
        }

        // Puts a spawned object back (inactive); any other object is destroyed.
        public static void Unspawn(GameObject go)
        {
            GameObject t;
            if (!templateOf.TryGetValue(go, out t))
            {
                UnityEngine.Object.Destroy(go);
                return;
            }
            go.SetActive(false);
            if (!free.ContainsKey(t)) free[t] = new List<GameObject>();
            if (!free[t].Contains(go)) free[t].Add(go);
        }
    }
}
