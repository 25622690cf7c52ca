// Stand-in for the Unity engine: Object — the fake null of destroyed objects, Instantiate
// (deep clone of a hierarchy with its serialized values), Destroy and FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    public class Object
    {
        internal bool destroyed;
        string _name;
        public virtual string name { get => _name; set => _name = value; }

        static bool Alive(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object o) => o is Object x ? this == x : o is null && destroyed;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().Name + ")";

        // Destroy takes effect at the end of the frame (or t seconds later).
        public static void Destroy(Object o, float t = 0) { if (o is not null) PlayerLoop.doomed.Add((o, Time.time + t)); }

        internal static void Kill(Object o)
        {
            if (o is null || o.destroyed) return;
            // A Transform passed here falls through and destroys its whole GameObject tree, unlike
            // Unity, which refuses to destroy a Transform component and logs an error.
            if (o is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour b) { b.Off(); if (b.awoken) b.Call("OnDestroy"); }
                c.destroyed = true;
                c.go.comps.Remove(c);
                return;
            }
            var g = o as GameObject ?? ((Component)o).gameObject;
            var all = g.Tree().ToList();
            var bs = all.SelectMany(x => x.comps.OfType<MonoBehaviour>()).ToList();
            foreach (var b in bs) b.Off();
            foreach (var b in bs) if (b.awoken) b.Call("OnDestroy");
            foreach (var x in all)
            {
                x.destroyed = true;
                foreach (var k in x.comps) k.destroyed = true;
                PlayerLoop.scene.Remove(x);
            }
            g.transform._parent?.children.Remove(g.transform);
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            PlayerLoop.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.comps).OfType<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, position, rotation);

        static T Clone<T>(T o, Vector3? pos, Quaternion rot) where T : Object
        {
            if (!(o is GameObject) && !(o is Component))
            {
                var m = (Object)o.MemberwiseClone();
                m.name = o.name + "(Clone)";
                return (T)m;
            }
            var src = o as GameObject ?? ((Component)(Object)o).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = Structure(src, null, map);
            foreach (var kv in map.ToList()) if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map);
            root.name = src.name + "(Clone)";
            root.transform.position = pos ?? src.transform.position;
            root.transform.rotation = pos == null ? src.transform.rotation : rot;
            root.Refresh();
            return (T)map[o];
        }

        // New objects, transforms and component instances (constructors run) for the whole tree.
        static GameObject Structure(GameObject s, Transform parent, Dictionary<object, object> map)
        {
            var g = new GameObject(s.name, s.transform.Dup(parent)) { layer = s.layer, tag = s.tag, active = s.active };
            map[s] = g;
            map[s.transform] = g.transform;
            foreach (var c in s.comps.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                if (n is Behaviour b) b.en = ((Behaviour)c).en;
                g.comps.Add(n);
                map[c] = n;
            }
            foreach (var ch in s.transform.children.ToList()) Structure(ch.gameObject, g.transform, map);
            return g;
        }

        // Script fields: public or [SerializeField] of a type Unity serializes; engine fields: all.
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && (t.Assembly == typeof(Object).Assembly ||
                        !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serial(f.FieldType)))
                        f.SetValue(to, Dup(f.GetValue(from), map));
        }

        static bool Serial(Type t) => t.IsArray ? Serial(t.GetElementType())
            : t.IsGenericType ? t.GetGenericTypeDefinition() == typeof(List<>) && Serial(t.GetGenericArguments()[0])
            : !typeof(Delegate).IsAssignableFrom(t) && (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false));

        static object Dup(object v, Dictionary<object, object> map)
        {
            switch (v)
            {
                // A null field of a serializable plain class stays null in the clone, whereas
                // Unity's serializer fills such fields with a new default instance.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var c) ? c : o;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Dup(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(Dup(e, map));
                    return nl;
            }
            var t = v.GetType();
            if (t.IsValueType || t.IsGenericType || !t.IsDefined(typeof(SerializableAttribute), false) || v is Delegate || v is string) return v;
            var n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, n, map);
            return n;
        }
    }
}
