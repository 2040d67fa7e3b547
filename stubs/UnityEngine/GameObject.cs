// Stand-in for the Unity engine's GameObject (not the engine): components, activation, tags, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool keepOnLoad;     // DontDestroyOnLoad
        internal bool isAsset;        // a prefab placeholder: not in the scene, its clones are active
        internal bool isPlaceholder;  // made by the stand-in for what a missing prefab holds (EngineSerializer)
        internal bool holdsAny;       // a placeholder whose script is unknown: it holds any component asked of it
        string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) {
            this.name = name;
            components.Add(new Transform { owner = this });
            EngineLoop.Register(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        public string tag { get { return tagName; } set { tagName = value ?? "Untagged"; } }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy {
            get {
                for (Transform t = transform; t != null; t = t.parent) if (!t.gameObject.activeSelfFlag) return false;
                return true;
            }
        }

        public void SetActive(bool value) {
            if (activeSelfFlag == value) return;
            bool before = activeInHierarchy;
            activeSelfFlag = value;
            if (destroyed) return;
            bool after = activeInHierarchy;
            if (before != after) EngineLoop.ActivationChanged(this, after);
        }

        public static GameObject CreatePrimitive(PrimitiveType type) {
            GameObject go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            go.AddComponent<MeshRenderer>();
            // Every shape except the cube gets a MeshCollider on an empty mesh here, while Unity
            // gives a sphere a SphereCollider and a capsule or cylinder a CapsuleCollider.
            if (type == PrimitiveType.Cube) go.AddComponent<BoxCollider>();
            else go.AddComponent<MeshCollider>().sharedMesh = go.GetComponent<MeshFilter>().sharedMesh;
            return go;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) { return AddComponent(type, null); }
        internal Component AddComponent(Type type, Action<Component> beforeAwake) {
            if (typeof(Transform).IsAssignableFrom(type)) {
                if (type == typeof(RectTransform)) return EnsureRectTransform();
                return transform;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true)) {
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1 }) {
                    if (req != null && GetComponent(req) == null) AddComponent(req);
                }
            }
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) {
                Debug.LogError("AddComponent asking for invalid type '" + type.Name + "'");
                return null;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            EngineSerializer.FillEmpty(c);
            if (beforeAwake != null) beforeAwake(c);
            components.Add(c);
            EngineLoop.ComponentAdded(c);
            return c;
        }

        internal RectTransform EnsureRectTransform() {
            Transform old = transform;
            RectTransform rt = old as RectTransform;
            if (rt != null) return rt;
            rt = new RectTransform { owner = this };
            rt.CopyFrom(old);
            components[0] = rt;
            old.destroyed = true;
            return rt;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            // On a placeholder that holds any component, asking for a missing component type
            // creates one and returns it, while Unity returns null.
            return holdsAny && typeof(Component).IsAssignableFrom(type) ? EngineSerializer.AddPart(this, type, 0) : null;
        }
        public T[] GetComponents<T>() { return Collect<T>(false, false, true); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) {
            List<Component> l = Gather(typeof(T), true, includeInactive, false);
            return l.Count > 0 ? (T)(object)l[0] : holdsAny ? GetComponent<T>() : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return Collect<T>(true, false, true); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect<T>(true, includeInactive, true); }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component GetComponentInParent(Type type) {
            for (Transform t = transform; t != null; t = t.parent) {
                if (!t.gameObject.activeInHierarchy) continue;
                Component c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        T[] Collect<T>(bool children, bool includeInactive, bool all) {
            List<Component> l = Gather(typeof(T), children, includeInactive, all);
            T[] r = new T[l.Count];
            for (int i = 0; i < r.Length; i++) r[i] = (T)(object)l[i];
            return r;
        }

        internal List<Component> Gather(Type type, bool children, bool includeInactive, bool all) {
            List<Component> r = new List<Component>();
            GatherInto(this, type, children, includeInactive, all, r);
            return r;
        }
        static bool GatherInto(GameObject go, Type type, bool children, bool includeInactive, bool all, List<Component> r) {
            if (children && !includeInactive && !go.activeInHierarchy) return false;
            foreach (Component c in go.components) {
                if (!c.destroyed && type.IsInstanceOfType(c)) { r.Add(c); if (!all) return true; }
            }
            if (!children) return false;
            foreach (Transform child in go.transform.children.ToArray()) {
                if (GatherInto(child.gameObject, type, true, includeInactive, all, r) && !all) return true;
            }
            return false;
        }

        public static GameObject Find(string name) {
            if (name == null) return null;
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject go in EngineLoop.SceneObjects()) {
                if (go.name != first || !go.activeInHierarchy) continue;
                if (name.StartsWith("/") && go.transform.parent != null) continue;
                if (slash < 0) return go;
                Transform t = go.transform.Find(path.Substring(slash + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }
        /// <summary>
        /// A tag that is not defined gives an empty array here, and so a null from FindWithTag,
        /// while Unity throws for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) {
            List<GameObject> r = new List<GameObject>();
            foreach (GameObject go in EngineLoop.SceneObjects()) if (go.tagName == tag && go.activeInHierarchy) r.Add(go);
            return r.ToArray();
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) {
            if (!ScriptMessages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver) {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options) {
            if (!Broadcast(this, methodName, value) && options == SendMessageOptions.RequireReceiver) {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }
        static bool Broadcast(GameObject go, string methodName, object value) {
            bool any = ScriptMessages.Send(go, methodName, value);
            foreach (Transform child in go.transform.children.ToArray()) any |= Broadcast(child.gameObject, methodName, value);
            return any;
        }
    }
}
