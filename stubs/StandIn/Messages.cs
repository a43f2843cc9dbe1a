// Calls the game's message methods (Awake, Update, SendMessage targets, ...) by name, private ones included,
// as Unity finds them; an exception in one is logged and the loop goes on, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    public static class Messages
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<(Type, string, bool), MethodInfo> cache = new Dictionary<(Type, string, bool), MethodInfo>();

        static MethodInfo Lookup(Type type, string name, bool withArg)
        {
            if (cache.TryGetValue((type, name, withArg), out var m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(All | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && !x.IsGenericMethod && x.GetParameters().Length == (withArg ? 1 : 0));
            return cache[(type, name, withArg)] = m;
        }

        /// <summary>True when the object has a method of that name that takes no argument or one.</summary>
        public static bool Has(object target, string name) => Lookup(target.GetType(), name, false) != null || Lookup(target.GetType(), name, true) != null;

        /// <summary>Calls the method of that name with the argument (when it takes one); returns what it returns.</summary>
        public static object Call(object target, string name, object arg)
        {
            MethodInfo m = Lookup(target.GetType(), name, true);
            object[] args = null;
            if (m != null && (arg == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
                args = new[] { arg ?? null };
            else if (arg != null && m != null && arg is IConvertible && m.GetParameters()[0].ParameterType.IsPrimitive)
                args = new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType) };
            else m = Lookup(target.GetType(), name, false);
            if (m == null) return null;
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { UnityEngine.Debug.LogException(e.InnerException ?? e); return null; }
        }

        /// <summary>SendMessage: every MonoBehaviour of an active object that has the method gets it.</summary>
        internal static bool Send(GameObject go, string name, object value)
        {
            if (!go.activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed || !Has(c, name)) continue;
                any = true;
                Call(c, name, value);
            }
            return any;
        }
    }
}
