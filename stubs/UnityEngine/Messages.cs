// Stand-in for the Unity engine's script messaging (not the engine): finds a script's method by name (private too)
// and calls it; an exception is logged and the caller goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    internal static class ScriptMessages {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int argCount) {
            var key = (type, name, argCount);
            MethodInfo found;
            lock (cache) if (cache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(Flags)) {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argCount) { found = m; break; }
                }
            }
            lock (cache) cache[key] = found;
            return found;
        }

        // Calls a message with no argument; answers whether the script has it.
        internal static bool Call(MonoBehaviour b, string name) {
            MethodInfo m = Find(b.GetType(), name, 0);
            if (m == null) return false;
            Invoke(b, m, null);
            return true;
        }

        static void Invoke(MonoBehaviour b, MethodInfo m, object[] args) {
            try {
                object r = m.Invoke(b, args);
                IEnumerator e = r as IEnumerator;
                if (e != null && !b.destroyed && b.owner.activeInHierarchy) b.StartCoroutine(e);
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException ?? e);
            } catch (Exception e) {
                Debug.LogException(e);
            }
        }

        // SendMessage to every script of a GameObject; answers whether any had the method.
        internal static bool Send(GameObject go, string name, object value) {
            bool any = false;
            foreach (Component c in go.components.ToArray()) {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || b.destroyed) continue;
                MethodInfo one = Find(b.GetType(), name, 1);
                ParameterInfo p = one != null ? one.GetParameters()[0] : null;
                bool fits = p != null && (value == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(value));
                MethodInfo none = Find(b.GetType(), name, 0);
                if (fits && (value != null || none == null)) { any = true; Invoke(b, one, new[] { value }); }
                else if (none != null) { any = true; Invoke(b, none, null); }
            }
            return any;
        }
    }
}
