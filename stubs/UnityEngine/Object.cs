// Stand-in for UnityEngine.Object and Instantiate's cloning (Unity engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Objects count as null once destroyed, through ==, the bool conversion and Equals.
    /// Instantiate clones a whole GameObject hierarchy: CloneGo builds new objects and components
    /// while recording original-to-copy pairs in a reference map. CopyFields then copies fields by
    /// reflection, redirecting references into the cloned hierarchy. Finally the root's transform
    /// is attached to the parent and the new components are reported to EngineHost.Added.
    /// </summary>
    public class Object
    {
        [NonSerialized] private string m_name;
        [NonSerialized] internal bool m_destroyed;

        public string name
        {
            get { return this is Component c && !ReferenceEquals(c.m_gameObject, null) ? c.m_gameObject.m_name : m_name; }
            set { if (this is Component c && !ReferenceEquals(c.m_gameObject, null)) c.m_gameObject.m_name = value; else m_name = value; }
        }

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;

        public static implicit operator bool(Object exists) => !IsNull(exists);

        public static bool operator ==(Object x, Object y)
        {
            bool a = IsNull(x), b = IsNull(y);
            return a || b ? a && b : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && m_destroyed);

        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => EngineHost.QueueDestroy(obj);

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent);

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in EngineHost.SceneObjects())
            {
                if (!go.IsLive) continue;
                foreach (var c in go.m_components) if (c is T t) return t;
            }
            return null;
        }
    }

    internal static class Cloner
    {
        static readonly Assembly s_engine = typeof(Object).Assembly;
        const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static int s_depth;

        public static Object Clone(Object original, Transform parent)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.m_gameObject;
            var created = new List<Component>();
            var sources = new List<Component>();
            var root = CloneGo(src, map, sources, created);
            for (int i = 0; i < created.Count; i++) CopyFields(sources[i], created[i], map);
            root.name = src.name + "(Clone)";
            root.m_transform.Attach(Object.IsNull(parent) ? null : parent);
            EngineHost.Added(root, created);
            return (Object)map[original];
        }

        static GameObject CloneGo(GameObject src, Dictionary<object, object> map, List<Component> sources, List<Component> created)
        {
            var go = new GameObject(src.name, false) { m_activeSelf = src.m_activeSelf, layer = src.layer };
            map[src] = go;
            foreach (var c in src.m_components)
            {
                var n = go.Attach(c.GetType());
                map[c] = n;
                sources.Add(c);
                created.Add(n);
            }
            foreach (var child in src.m_transform.m_children)
            {
                var cgo = CloneGo(child.m_gameObject, map, sources, created);
                cgo.m_transform.m_parent = go.m_transform;
                go.m_transform.m_children.Add(cgo.m_transform);
            }
            return go;
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            if (++s_depth > 10) { s_depth--; return; }
            for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    if (Copied(f)) f.SetValue(dst, Value(f.GetValue(src), map));
            s_depth--;
        }

        static bool Copied(FieldInfo f)
        {
            if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) return false;
            // Fields declared by these engine classes are copied whatever their access or
            // attributes, which carries over the component data that Unity's native side would
            // copy. User fields follow the public-or-SerializeField rule.
            if (f.DeclaringType.Assembly == s_engine) return true;
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && Serializable(f.FieldType);
        }

        internal static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEvent).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            if (t.Assembly == s_engine) return t.IsValueType;
            return t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object Value(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string) return v;
            if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
            if (v is UnityEvent e) return e.CloneFor(map);
            var t = v.GetType();
            if (v is Array a)
            {
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Value(a.GetValue(i), map), i);
                return n;
            }
            if (t.IsPrimitive || t.IsEnum || t.Assembly == s_engine) return v;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) n.Add(Value(x, map));
                return n;
            }
            if (!Serializable(t)) return v;
            object copy;
            try { copy = Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(t); }
            CopyFields(v, copy, map);
            return copy;
        }
    }
}
