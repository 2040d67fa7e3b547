// Stand-in for the Unity engine's serializer (not the engine): which fields a script's data holds, the non-null
// empty values a new component gets, Instantiate's deep copy of a GameObject tree, and blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
    internal static class EngineSerializer {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 7;
        static readonly Dictionary<(Type, bool), FieldInfo[]> fieldCache = new Dictionary<(Type, bool), FieldInfo[]>();
        static readonly Assembly engine = typeof(Object).Assembly;

        static bool IsCore(Type t) {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(GameObject) || t == typeof(object);
        }

        static bool NotSerialized(FieldInfo f) { return f.IsDefined(typeof(NonSerializedAttribute), false); }
        static bool IsBackingField(FieldInfo f) { return f.Name.StartsWith("<") && f.Name.EndsWith("k__BackingField"); }

        // Fields the engine would serialize: public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type.
        // For a copy, auto-property backing fields are kept too, so that stand-ins written with properties clone their state.
        static FieldInfo[] DataFields(Type type, bool withBacking) {
            FieldInfo[] r;
            lock (fieldCache) if (fieldCache.TryGetValue((type, withBacking), out r)) return r;
            List<FieldInfo> l = new List<FieldInfo>();
            for (Type t = type; t != null && !IsCore(t); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(Flags)) {
                    if (f.IsStatic || f.IsLiteral || NotSerialized(f)) continue;
                    bool backing = withBacking && IsBackingField(f);
                    if (f.IsInitOnly && !backing) continue;
                    if (!(f.IsPublic || backing || f.IsDefined(typeof(SerializeField), true))) continue;
                    if (!IsSerializable(f.FieldType, 0)) continue;
                    l.Add(f);
                }
            }
            r = l.ToArray();
            lock (fieldCache) fieldCache[(type, withBacking)] = r;
            return r;
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static bool IsSerializableClass(Type t) {
            if (!t.IsClass || t.IsAbstract || t.IsGenericType || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == typeof(object).Assembly || t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool IsSerializable(Type t, int depth) {
            if (depth > 2) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), depth + 1);
            if (IsList(t)) return IsSerializable(t.GetGenericArguments()[0], depth + 1);
            return IsSerializableClass(t);
        }

        static object NewInstance(Type t) {
            ConstructorInfo c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try {
                return c != null ? c.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
            } catch (Exception e) {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
                return null;
            }
        }

        // A new component's serialized strings, arrays, lists and [Serializable] class fields are empty, never null.
        internal static void FillEmpty(object obj) { FillEmpty(obj, 0); }
        static void FillEmpty(object obj, int depth) {
            if (depth > MaxDepth) return;
            foreach (FieldInfo f in DataFields(obj.GetType(), false)) {
                if (f.DeclaringType.Assembly == engine && obj is Component) continue;
                Type t = f.FieldType;
                object v = f.GetValue(obj);
                if (v == null) {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (IsList(t)) v = Activator.CreateInstance(t);
                    else if (IsSerializableClass(t) && depth < MaxDepth) v = NewInstance(t);
                    if (v == null) continue;
                    f.SetValue(obj, v);
                }
                if (IsSerializableClass(v.GetType())) FillEmpty(v, depth + 1);
            }
        }

        // ---- blank placeholders ----
        internal static Object Placeholder(Type t, string name) {
            if (t == typeof(Object) || t == typeof(GameObject)) return NewPrefab(name);
            if (typeof(Component).IsAssignableFrom(t)) {
                if (t.IsAbstract) return null;
                GameObject go = NewPrefab(name);
                if (t == typeof(Transform)) return go.transform;
                return go.AddComponent(t);
            }
            if (!typeof(Object).IsAssignableFrom(t) || t.IsAbstract) return null;
            ConstructorInfo c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (c == null) return null;
            Object o = (Object)c.Invoke(null);
            o.name = name;
            return o;
        }

        static GameObject NewPrefab(string name) {
            GameObject go = new GameObject(name);
            go.activeSelfFlag = false;
            go.isAsset = true;
            return go;
        }

        internal static void FillReferences(Component c) {
            for (Type t = c.GetType(); t != null && !IsCore(t); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(Flags)) {
                    if (f.IsStatic || f.IsInitOnly || NotSerialized(f) || !typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                    if ((Object)f.GetValue(c) != null) continue;
                    Object p = Placeholder(f.FieldType, f.Name);
                    if (p != null) f.SetValue(c, p);
                }
            }
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original) {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp == null) {
                Object copy = original is Material ? new Material((Material)original) : original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject root = go ?? comp.gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneObject(root, null, map, pairs);
            clone.name = root.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
            bool active = root.isAsset || root.activeSelfFlag;
            if (active) { clone.activeSelfFlag = true; EngineLoop.ActivationChanged(clone, true); }
            return go != null ? (Object)clone : (Object)map[comp];
        }

        static GameObject CloneObject(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs) {
            GameObject dst = new GameObject(src.name);
            dst.activeSelfFlag = false;
            dst.tag = src.tag;
            dst.layer = src.layer;
            map[src] = dst;
            Transform st = src.transform;
            Transform dt = st is RectTransform ? dst.EnsureRectTransform() : dst.transform;
            map[st] = dt;
            if (parent != null) dt.SetParent(parent, false);
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            if (st is RectTransform) pairs.Add(new KeyValuePair<Component, Component>(st, dt));
            foreach (Component c in src.components) {
                if (c is Transform || c.destroyed) continue;
                Component n = (Component)NewInstance(c.GetType());
                if (n == null) continue;
                n.owner = dst;
                FillEmpty(n);
                Behaviour b = c as Behaviour;
                if (b != null) ((Behaviour)n).enabledFlag = b.enabledFlag;
                dst.components.Add(n);
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
                EngineLoop.ComponentAdded(n);
            }
            foreach (Transform child in st.children) CloneObject(child.gameObject, dt, map, pairs);
            if (parent != null) dst.activeSelfFlag = src.activeSelfFlag;
            return dst;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map) {
            foreach (FieldInfo f in src is Component && src.GetType().Assembly == engine ? AllFields(src.GetType()) : DataFields(src.GetType(), true)) {
                f.SetValue(dst, Copy(f.GetValue(src), map, 0));
            }
        }

        // The engine's own components keep their whole state on a copy (their readonly tables start fresh).
        static readonly Dictionary<Type, FieldInfo[]> allFieldCache = new Dictionary<Type, FieldInfo[]>();
        static FieldInfo[] AllFields(Type type) {
            FieldInfo[] r;
            lock (allFieldCache) if (allFieldCache.TryGetValue(type, out r)) return r;
            List<FieldInfo> l = new List<FieldInfo>();
            for (Type t = type; t != null && !IsCore(t); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(Flags)) if (!f.IsStatic && !f.IsLiteral && !f.IsInitOnly && !NotSerialized(f)) l.Add(f);
            }
            r = l.ToArray();
            lock (allFieldCache) allFieldCache[type] = r;
            return r;
        }

        static object Copy(object v, Dictionary<object, object> map, int depth) {
            if (v == null) return null;
            object mapped;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            Type t = v.GetType();
            if (t.IsValueType || v is string || depth > MaxDepth) return v;
            if (t.IsArray) {
                Array a = (Array)v;
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return r;
            }
            if (IsList(t)) {
                IList r = (IList)Activator.CreateInstance(t);
                foreach (object o in (IList)v) r.Add(Copy(o, map, depth + 1));
                return r;
            }
            if (IsSerializableClass(t)) {
                object r = NewInstance(t);
                if (r == null) return null;
                foreach (FieldInfo f in DataFields(t, true)) f.SetValue(r, Copy(f.GetValue(v), map, depth + 1));
                return r;
            }
            return v;
        }
    }
}
