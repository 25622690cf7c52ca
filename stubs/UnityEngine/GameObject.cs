// Stand-in for the Unity engine: GameObject, Component and Behaviour — components,
// activation, waking (Awake/OnEnable) and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool active = true, asset;
        public int layer;
        public string tag = "Untagged";
        public Transform transform => (Transform)comps[0];

        public GameObject(string name, params Type[] components) : this(name, new Transform())
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, Transform t)
        {
            this.name = name;
            t.go = this;
            comps.Add(t);
            asset = t._parent?.gameObject.asset ?? false;
            if (!asset) PlayerLoop.scene.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform._parent is null || transform._parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Refresh();
        }

        internal IEnumerable<GameObject> Tree() => transform.children.ToList().SelectMany(c => c.gameObject.Tree()).Prepend(this);
        // Wakes or puts to sleep every script of the tree to match its state.
        internal void Refresh()
        {
            foreach (var g in Tree().ToList())
                foreach (var c in g.comps.ToList()) (c as MonoBehaviour)?.Sync();
        }

        internal void ToRect()
        {
            var t = transform;
            if (t is RectTransform) return;
            var r = new RectTransform { go = this, lp = t.lp, lr = t.lr, ls = t.ls, _parent = t._parent, children = t.children };
            foreach (var c in r.children) c._parent = r;
            if (r._parent is not null) r._parent.children[r._parent.children.IndexOf(t)] = r;
            comps[0] = r;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) { if (type == typeof(RectTransform)) ToRect(); return transform; }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            if (c is EventSystems.UIBehaviour || c is Canvas) ToRect();
            comps.Add(c);
            (c as MonoBehaviour)?.Sync();
            return c;
        }

        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Tree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.comps.OfType<T>()).ToArray();
        /// <summary>
        /// This stub returns the first match walking up from this object even when that object or a
        /// parent is inactive, unlike Unity, whose GetComponentInParent without includeInactive
        /// skips inactive GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t is not null; t = t._parent)
                foreach (var c in t.gameObject.comps) if (c is T r) return r;
            return default;
        }

        // Calls the method on every script of the object, public or not, with the argument if it takes one.
        public void SendMessage(string methodName, object value = null)
        {
            bool got = false;
            foreach (var b in comps.OfType<MonoBehaviour>().ToList())
            {
                var m = MonoBehaviour.Find(b.GetType(), methodName, value == null ? 0 : 1) ?? MonoBehaviour.Find(b.GetType(), methodName, value == null ? 1 : 0);
                if (m == null) continue;
                got = true;
                b.Run(m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!got) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// This stub only matches the exact name of an active object in the scene and never reads
        /// slashes as a hierarchy path, unlike Unity's GameObject.Find, which accepts a path.
        /// </summary>
        public static GameObject Find(string name) => PlayerLoop.scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        internal bool en = true;
        public bool enabled
        {
            get => en;
            set { if (en == value) return; en = value; (this as MonoBehaviour)?.Sync(); }
        }
        public bool isActiveAndEnabled => en && go.activeInHierarchy;
    }
}
