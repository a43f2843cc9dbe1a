// Instantiate as Unity does it: a deep copy of the object tree whose serialized fields (public, or
// [SerializeField]) are copied, references inside the tree pointing at the copies; Awake and OnEnable run once
// the whole copy stands. Also Unity's serialization defaults: a serialized array, list or string is never null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Type[] bases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform) };

        public static Object Instantiate(Object original, Transform parent, bool cloneSuffix = true)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return Place(go, parent, cloneSuffix);
            if (original is Transform t) return Place(t.gameObject, parent, cloneSuffix).transform;
            if (original is Component c && !(c is Transform)) 
            {
                GameObject copy = Place(c.gameObject, parent, cloneSuffix);
                return copy.components[c.gameObject.components.IndexOf(c)];
            }
            var o = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, o, new Dictionary<Object, Object>());
            o.name = original.name + (cloneSuffix ? "(Clone)" : "");
            return o;
        }

        static GameObject Place(GameObject original, Transform parent, bool cloneSuffix)
        {
            GameObject copy = CloneTree(original, cloneSuffix);
            Activate(copy, parent);
            return copy;
        }

        /// <summary>The copy of the tree, not yet in the scene (no life cycle yet).</summary>
        public static GameObject CloneTree(GameObject original, bool cloneSuffix)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyObject(original, null, map);
            if (cloneSuffix) copy.name = original.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            return copy;
        }

        /// <summary>Puts a copy made by CloneTree into the scene under parent and wakes it.</summary>
        public static void Activate(GameObject copy, Transform parent)
        {
            foreach (Transform t in copy.transform.SelfAndDescendants()) t.gameObject.isAsset = false;
            if (parent != null) copy.transform.SetParent(parent, false);
            else { Engine.AddRoot(copy); Engine.Refresh(copy); }
        }

        static GameObject CopyObject(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name, true) { tag = original.tag, layer = original.layer };
            go.activeSelfValue = original.activeSelfValue;
            map[original] = go;
            Transform from = original.transform, to = go.transform;
            map[from] = to;
            to.localPosition = from.localPosition; to.localRotation = from.localRotation; to.localScale = from.localScale;
            if (parent != null) to.SetParent(parent, false);
            foreach (Component c in original.components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                Component.Attach(n, go);
                if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
                map[c] = n;
            }
            foreach (Transform child in from.children) CopyObject(child.gameObject, to, map);
            return go;
        }

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, readonly, [NonSerialized]
        /// or a delegate. The stand-ins' own components keep all their state.</summary>
        static IEnumerable<FieldInfo> Serialized(Type type)
        {
            for (Type t = type; t != null && !bases.Contains(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (f.Name.Contains("k__BackingField") && t.Assembly != engine) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == engine) yield return f;
                }
        }

        static bool GameType(Type t) => t.Assembly != engine;

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in Serialized(from.GetType()))
            {
                object v = f.GetValue(from);
                // In a game's class, a field of a type Unity does not serialize, such as object or
                // an interface, is still copied here when it holds a UnityEngine.Object; Unity
                // leaves such a field out of the copy.
                if (!Serializable(f.FieldType) && GameType(from.GetType()) && !(v is Object)) continue;
                f.SetValue(to, Copy(v, map, depth));
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsValueType) return t.Assembly == engine || t.IsDefined(typeof(SerializableAttribute));
            return !t.IsAbstract && !t.IsInterface && (t.IsDefined(typeof(SerializableAttribute)) || t.Assembly == engine);
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object n) ? n : o;
                case string _: return v;
                case Array a:
                    {
                        Array r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, depth), i);
                        return r;
                    }
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) r.Add(Copy(e, map, depth));
                return r;
            }
            // Past seven levels of nesting, a class object is shared with the original rather than
            // copied, whereas Unity's own nesting limit is ten levels.
            if (depth > 7 || !(t.IsDefined(typeof(SerializableAttribute)) || t.Assembly == engine) || v is Delegate) return v;
            object copy = t.IsValueType ? v : New(t);
            // A struct is handed back as it is, so a list or class object inside it stays shared
            // with the original, and a reference inside it to an object of the tree keeps pointing
            // at the original. Unity gives the copy its own list and points such references at the
            // copies.
            if (t.IsValueType) return v;
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        static object New(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        /// <summary>Unity's serialization never leaves a serialized array, list, string or [Serializable] class null.</summary>
        public static void ApplySerializedDefaults(object o, int depth = 0)
        {
            if (depth > 7 || !GameType(o.GetType())) return;
            foreach (FieldInfo f in Serialized(o.GetType()))
            {
                if (f.GetValue(o) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(o, "");
                else if (t.IsArray && Serializable(t)) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t)) f.SetValue(o, Activator.CreateInstance(t));
                else if (t.IsClass && !typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute)) && t.Assembly != typeof(object).Assembly)
                {
                    object v = New(t);
                    f.SetValue(o, v);
                    ApplySerializedDefaults(v, depth + 1);
                }
            }
        }
    }
}
