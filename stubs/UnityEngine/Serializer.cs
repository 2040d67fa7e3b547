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
        // A placeholder stands in for a prefab that isn't there: the script asked for (an abstract one's most general
        // concrete subtype, where there is one), its serialized references filled a few levels down (parts as child
        // objects named after their field, prefabs as placeholders of their own), and any named child asked of it later
        // (Transform.Find) made on the spot. One whose script is unknown (a GameObject or Transform, a child found by
        // name) holds any component asked of it (GetComponent). Its clones are placeholders too.
        const int PartDepth = 5;

        internal static Object Placeholder(Type t, string path) { return Placeholder(t, path.Substring(path.LastIndexOf('/') + 1), path, 0); }
        static Object Placeholder(Type t, string name, string key, int depth) {
            if (t == typeof(Object) || t == typeof(GameObject)) return StandIn(key, NewPrefab(name, true));
            if (typeof(Component).IsAssignableFrom(t)) {
                GameObject go = NewPrefab(name, t == typeof(Transform));
                Component part = t == typeof(Transform) ? go.transform : AddPart(go, Concrete(t) ?? AskStandIns("Script", key) as Type, depth);
                StandIn(key, go);
                return part;
            }
            if (!typeof(Object).IsAssignableFrom(t) || t.IsAbstract) return null;
            ConstructorInfo c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (c == null) return null;
            Object o = (Object)c.Invoke(null);
            o.name = name;
            return o;
        }

        // What no placeholder can know (which script a reference of an abstract type holds where its subtypes don't
        // say, what a prefab holds beyond its script, and which references are prefabs or parts against what their
        // names say) is told by the prefabs' stand-in in the scripts' assembly, by the reference's key:
        // "Class.field", or the path of Resources.Load.
        static readonly Lazy<Dictionary<string, MethodInfo>> standIns = new Lazy<Dictionary<string, MethodInfo>>(() => {
            Dictionary<string, MethodInfo> r = new Dictionary<string, MethodInfo>();
            Type t = Type.GetType("PrefabStandIns, Assembly-CSharp", false);
            if (t != null) foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.NonPublic)) r[m.Name] = m;
            return r;
        });

        static object AskStandIns(string method, params object[] args) {
            MethodInfo m;
            return standIns.Value.TryGetValue(method, out m) ? m.Invoke(null, args) : null;
        }

        static GameObject StandIn(string key, GameObject go) {
            AskStandIns("Fill", key, go);
            return go;
        }

        // A reference is to a part of the prefab holding it (to an object of the scene, for a scene's script), unless its
        // name says it is a prefab or it isn't a scene's, or the stand-in tells otherwise.
        static bool IsPart(string key, string name, bool inPrefab) {
            object prefab = AskStandIns("IsPrefab", key);
            return prefab != null ? !(bool)prefab : inPrefab && name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) < 0;
        }

        static GameObject NewPrefab(string name, bool holdsAny) {
            GameObject go = new GameObject(name);
            go.activeSelfFlag = false;
            go.isAsset = go.isPlaceholder = true;
            go.holdsAny = holdsAny;
            return go;
        }

        internal static GameObject PlaceholderChild(Transform parent, string name, bool holdsAny = true) {
            GameObject go = new GameObject(name);
            go.isPlaceholder = true;
            go.holdsAny = holdsAny;
            go.transform.SetParent(parent, false);
            return go;
        }

        static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>();
        static Type Concrete(Type t) {
            if (!t.IsAbstract) return t;
            Type r;
            lock (concrete) {
                if (!concrete.TryGetValue(t, out r)) {
                    Type[] subtypes = Array.FindAll(t.Assembly.GetTypes(), s => s.IsSubclassOf(t) && !s.IsAbstract);
                    Type[] general = Array.FindAll(subtypes, s => !Array.Exists(subtypes, b => s.IsSubclassOf(b)));
                    concrete[t] = r = general.Length == 1 ? general[0] : null;
                }
            }
            return r;
        }

        // The component of type t on a placeholder object, its references filled before it wakes.
        internal static Component AddPart(GameObject go, Type t, int depth) {
            t = t == null ? null : Concrete(t);
            if (t == null || t.IsInterface || typeof(Transform).IsAssignableFrom(t)) return null;
            return go.AddComponent(t, c => FillReferences(c, c, true, depth));
        }

        // The start calls this for the scene scripts it creates: what they reference is a placeholder of its own, unless
        // the stand-in tells it is an object of the scene.
        internal static void FillReferences(Component c) { FillReferences(c, c, false, 0); }

        // The references of a component, and of the [Serializable] data it holds, that are still null.
        static void FillReferences(object data, Component owner, bool asParts, int depth) {
            for (Type t = data.GetType(); t != null && !IsCore(t); t = t.BaseType) {
                if (t.Assembly == engine) break;
                foreach (FieldInfo f in t.GetFields(Flags)) {
                    if (f.IsStatic || f.IsInitOnly || NotSerialized(f)) continue;
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                    object v = f.GetValue(data);
                    if (v != null && IsSerializableClass(v.GetType())) FillReferences(v, owner, asParts, depth);
                    if (!typeof(Object).IsAssignableFrom(f.FieldType) || (Object)v != null) continue;
                    bool part = typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(GameObject);
                    if (part && depth >= PartDepth) continue;
                    string key = t.Name + "." + f.Name;
                    Object p;
                    if (part && IsPart(key, f.Name, asParts)) {
                        bool known = f.FieldType != typeof(GameObject) && f.FieldType != typeof(Transform);
                        GameObject child = PlaceholderChild(owner.transform, f.Name, !known);
                        p = f.FieldType == typeof(GameObject) ? child : f.FieldType == typeof(Transform) ? child.transform : (Object)AddPart(child, f.FieldType, depth + 1);
                        StandIn(key, child);
                    } else {
                        p = Placeholder(f.FieldType, f.Name, key, depth + 1);
                    }
                    if (p != null) f.SetValue(data, p);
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
            dst.isPlaceholder = src.isPlaceholder;
            dst.holdsAny = src.holdsAny;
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
