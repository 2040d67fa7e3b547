// Stand-in for the Unity engine's player loop (not the engine): the start and the tests drive frames through this
// class; it sends Awake/OnEnable/Start/FixedUpdate/Update/LateUpdate/OnGUI/OnDisable/OnDestroy by reflection, runs
// coroutines and Invoke, destroys objects at the end of the frame and loads scenes through SceneLoader.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine {
    public static class EngineLoop {
        /// <summary>
        /// Step always advances by exactly this amount, scaled by timeScale, however much real time
        /// has passed, while Unity measures the real frame time; only RunFor with realTime paces
        /// frames to the clock.
        /// </summary>
        const float FrameTime = 1f / 60f;

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        /// <summary>
        /// Every message pass walks this list, so scripts receive each message in the order their
        /// components were added, while Unity promises no order between scripts unless script
        /// execution order is set.
        /// </summary>
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> running = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> delayedDestroys = new List<KeyValuePair<Object, float>>();
        static readonly List<PendingLoad> pendingLoads = new List<PendingLoad>();
        static int fixedSteps;
        static bool quitHandled;

        class InvokeEntry { public MonoBehaviour target; public string method; public float at, rate; }
        class PendingLoad { public string name; public bool additive; public AsyncOperation op; }

        public static bool QuitRequested { get; set; }
        public static Action<string> SceneLoader { get; set; }

        // ---- driving the loop ----
        public static void Step() { Frame(FrameTime); }

        public static void RunFrames(int n) { for (int i = 0; i < n && !QuitRequested; i++) Step(); }

        public static void RunFor(float seconds, bool realTime = false) {
            float start = Time.unscaledTotal;
            Stopwatch sw = Stopwatch.StartNew();
            double last = 0;
            while (!QuitRequested && Time.unscaledTotal - start < seconds) {
                if (!realTime) { Step(); continue; }
                double now = sw.Elapsed.TotalSeconds;
                double wait = last + FrameTime - now;
                if (wait > 0) { Thread.Sleep(TimeSpan.FromSeconds(wait)); now = sw.Elapsed.TotalSeconds; }
                Frame((float)(now - last));
                last = now;
            }
        }

        public static void Reset() {
            NetworkTransport.Shutdown();
            foreach (GameObject go in gameObjects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            gameObjects.Clear(); behaviours.Clear(); running.Clear(); invokes.Clear();
            destroyQueue.Clear(); delayedDestroys.Clear(); pendingLoads.Clear();
            fixedSteps = 0; quitHandled = false; QuitRequested = false;
            Time.Reset();
            PlayerPrefs.ResetCache();
            Resources.ResetCache();
            Application.loadedLevelNameValue = "";
            GUI.EndPass();
            Input.pressed = Input.released = KeyCode.None;
            AudioListener.volume = 1f;
        }

        // A player's input to the immediate-mode GUI in the next frame: a click on the control showing this text, and
        // texts typed into its text fields in their order.
        public static void Click(string text) { GUI.clicked = text; }

        public static void Type(params string[] texts) { foreach (string t in texts) GUI.typed.Enqueue(t); }

        // A key a player presses in the next frame (and releases in the one after).
        public static void Press(KeyCode key) { Input.pressed = key; }

        // The start calls this for the scene scripts it creates: each serialized reference still null gets a blank placeholder.
        public static void FillSceneReferences(Component c) { EngineSerializer.FillReferences(c); }

        static void Frame(float dt) {
            Time.frames++;
            Time.unscaledDelta = dt;
            Time.unscaledTotal += dt;
            Time.frameDelta = Math.Min(dt, Time.maximumDeltaTime) * Time.timeScale;
            Time.gameTime += Time.frameDelta;

            RunPendingLoads();
            for (int i = delayedDestroys.Count - 1; i >= 0; i--) {
                if (delayedDestroys[i].Value <= Time.gameTime) { QueueDestroy(delayedDestroys[i].Key); delayedDestroys.RemoveAt(i); }
            }
            RunStarts();
            NetworkTransport.Pump();
            if (Time.fixedDeltaTime > 0f) {
                while (Time.fixedTimeNow + Time.fixedDeltaTime <= Time.gameTime) {
                    Time.fixedTimeNow += Time.fixedDeltaTime;
                    fixedSteps++;
                    Time.inFixedStep = true;
                    try {
                        CallAll("FixedUpdate");
                        ResumeCoroutines(typeof(WaitForFixedUpdate));
                    } finally { Time.inFixedStep = false; }
                }
            }
            CallAll("Update");
            RunInvokes();
            ResumeCoroutines(null);
            CallAll("LateUpdate");
            RunDestroyQueue();
            // OnGUI runs once per frame here, and that single pass uses up the input from Click
            // and Type, while Unity calls OnGUI several times a frame, once for each event such as
            // layout, repaint and input.
            CallAll("OnGUI");
            GUI.EndPass();
            Input.released = Input.pressed;
            Input.pressed = KeyCode.None;
            ResumeCoroutines(typeof(WaitForEndOfFrame));
            RunDestroyQueue();
            NetworkTransport.Flush();
            if (QuitRequested && !quitHandled) {
                quitHandled = true;
                foreach (MonoBehaviour b in behaviours.ToArray()) if (!b.destroyed && b.awoken) ScriptMessages.Call(b, "OnApplicationQuit");
            }
            behaviours.RemoveAll(b => b.destroyed);
            running.RemoveAll(c => c.done);
        }

        static void RunStarts() {
            for (int pass = 0; pass < 10; pass++) {
                bool any = false;
                foreach (MonoBehaviour b in behaviours.ToArray()) {
                    if (b.started || !b.awoken || b.destroyed || !b.enabledFlag || !b.owner.activeInHierarchy) continue;
                    b.started = true;
                    any = true;
                    ScriptMessages.Call(b, "Start");
                }
                if (!any) return;
            }
        }

        static void CallAll(string message) {
            foreach (MonoBehaviour b in behaviours.ToArray()) {
                if (b.started && !b.destroyed && b.enabledFlag && b.owner.activeInHierarchy) ScriptMessages.Call(b, message);
            }
        }

        // ---- objects ----
        internal static void Register(GameObject go) { gameObjects.Add(go); }

        internal static IEnumerable<GameObject> SceneObjects() {
            foreach (GameObject go in gameObjects.ToArray()) if (!go.destroyed && !go.isAsset) yield return go;
        }

        internal static List<Object> FindObjects(Type type, bool includeAll) {
            List<Object> r = new List<Object>();
            foreach (GameObject go in gameObjects.ToArray()) {
                if (go.destroyed || (!includeAll && (go.isAsset || !go.activeInHierarchy))) continue;
                if (type.IsInstanceOfType(go)) r.Add(go);
                foreach (Component c in go.components) if (!c.destroyed && type.IsInstanceOfType(c)) r.Add(c);
            }
            if (includeAll) foreach (Object o in Resources.LoadedAssets()) if (type.IsInstanceOfType(o) && !r.Contains(o)) r.Add(o);
            return r;
        }

        internal static void ComponentAdded(Component c) {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null) return;
            behaviours.Add(b);
            if (c.owner.activeInHierarchy) Awake(b);
        }

        static void Awake(MonoBehaviour b) {
            b.awoken = true;
            ScriptMessages.Call(b, "Awake");
            if (!b.destroyed && b.enabledFlag && b.owner.activeInHierarchy) ScriptMessages.Call(b, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool active) {
            List<GameObject> tree = new List<GameObject>();
            CollectActive(go, tree);
            foreach (GameObject g in tree) {
                foreach (Component c in g.components.ToArray()) {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b == null || b.destroyed || g.activeInHierarchy != active) continue;
                    if (active) {
                        if (!b.awoken) Awake(b);
                        else if (b.enabledFlag) ScriptMessages.Call(b, "OnEnable");
                    } else {
                        if (b.awoken && b.enabledFlag) ScriptMessages.Call(b, "OnDisable");
                        b.StopAllCoroutines();
                    }
                }
            }
        }

        static void CollectActive(GameObject go, List<GameObject> into) {
            into.Add(go);
            foreach (Transform t in go.transform.children) if (t.gameObject.activeSelfFlag) CollectActive(t.gameObject, into);
        }

        internal static void EnabledChanged(Behaviour b, bool enabled) {
            MonoBehaviour m = b as MonoBehaviour;
            if (m == null || m.owner == null || !m.owner.activeInHierarchy) return;
            if (!m.awoken) { if (enabled) Awake(m); return; }
            ScriptMessages.Call(m, enabled ? "OnEnable" : "OnDisable");
        }

        internal static void QueueDestroy(Object o) {
            if (o.destroyQueued) return;
            o.destroyQueued = true;
            destroyQueue.Add(o);
        }
        internal static void DestroyLater(Object o, float t) { delayedDestroys.Add(new KeyValuePair<Object, float>(o, Time.gameTime + t)); }

        static void RunDestroyQueue() {
            while (destroyQueue.Count > 0) {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o) {
            if (o.destroyed) return;
            GameObject go = o as GameObject;
            Component comp = o as Component;
            if (go != null) {
                List<GameObject> tree = new List<GameObject>();
                CollectAll(go, tree);
                foreach (GameObject g in tree) {
                    if (!g.activeInHierarchy) continue;
                    foreach (Component c in g.components.ToArray()) {
                        MonoBehaviour b = c as MonoBehaviour;
                        if (b != null && !b.destroyed && b.awoken && b.enabledFlag) ScriptMessages.Call(b, "OnDisable");
                    }
                }
                foreach (GameObject g in tree) {
                    foreach (Component c in g.components.ToArray()) EndComponent(c);
                    g.destroyed = true;
                }
                if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
                foreach (GameObject g in tree) gameObjects.Remove(g);
            } else if (comp != null) {
                // The message stops here, while Unity's also suggests destroying the game object
                // instead.
                if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
                MonoBehaviour b = comp as MonoBehaviour;
                if (b != null && b.awoken && b.enabledFlag && b.owner.activeInHierarchy) ScriptMessages.Call(b, "OnDisable");
                EndComponent(comp);
                comp.owner.components.Remove(comp);
            } else {
                o.destroyed = true;
            }
        }

        static void EndComponent(Component c) {
            if (c.destroyed) return;
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null) {
                if (b.awoken) ScriptMessages.Call(b, "OnDestroy");
                b.StopAllCoroutines();
                invokes.RemoveAll(e => e.target == b);
            }
            c.destroyed = true;
        }

        static void CollectAll(GameObject go, List<GameObject> into) {
            into.Add(go);
            foreach (Transform t in go.transform.children) CollectAll(t.gameObject, into);
        }

        // ---- scenes ----
        // Every load, async or not, is queued and done at the start of the next frame; an additive one keeps loadedLevelName.
        static void LoadScene(string name, bool additive) {
            if (!additive) {
                foreach (GameObject go in gameObjects.ToArray()) {
                    if (!go.destroyed && !go.isAsset && !go.keepOnLoad && go.transform.parent == null) DestroyNow(go);
                }
            }
            if (!additive) Application.loadedLevelNameValue = name;
            if (SceneLoader != null) {
                try { SceneLoader(name); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static AsyncOperation LoadSceneAsync(string name, bool additive) {
            AsyncOperation op = new AsyncOperation();
            pendingLoads.Add(new PendingLoad { name = name, additive = additive, op = op });
            return op;
        }

        static void RunPendingLoads() {
            foreach (PendingLoad p in pendingLoads.ToArray()) {
                if (!p.op.allowSceneActivation) { p.op.progress = 0.9f; continue; }
                pendingLoads.Remove(p);
                LoadScene(p.name, p.additive);
                p.op.progress = 1f;
                p.op.isDone = true;
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
            if (owner.destroyed || !owner.owner.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            c.stack.Push(routine);
            owner.coroutines.Add(c);
            running.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c) {
            c.waitFor = null;
            while (!c.done) {
                IEnumerator top = c.stack.Peek();
                bool more;
                try {
                    more = top.MoveNext();
                } catch (Exception e) {
                    Debug.LogException(e);
                    FinishCoroutine(c);
                    return;
                }
                if (c.done) return;
                if (!more) {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { FinishCoroutine(c); return; }
                    continue;
                }
                object y = top.Current;
                Coroutine other = y as Coroutine;
                if (other != null) {
                    if (other.done) continue;
                    c.waitFor = other;
                    other.waiters.Add(c);
                    return;
                }
                if (y is IEnumerator && !(y is CustomYieldInstruction)) { c.stack.Push((IEnumerator)y); continue; }
                c.waitFor = y;
                c.yieldFrame = Time.frames;
                c.yieldStep = fixedSteps;
                WaitForSeconds w = y as WaitForSeconds;
                if (w != null) c.resumeAt = Time.gameTime + w.seconds;
                return;
            }
        }

        internal static void FinishCoroutine(Coroutine c) {
            if (c.done) return;
            c.done = true;
            if (c.owner != null) c.owner.coroutines.Remove(c);
            Coroutine[] waiters = c.waiters.ToArray();
            c.waiters.Clear();
            foreach (Coroutine w in waiters) if (!w.done && w.waitFor == c) Advance(w);
        }

        static void ResumeCoroutines(Type phase) {
            foreach (Coroutine c in running.ToArray()) {
                if (c.done || c.waitFor is Coroutine) continue;
                object y = c.waitFor;
                bool go;
                if (phase == typeof(WaitForFixedUpdate)) go = y is WaitForFixedUpdate && fixedSteps > c.yieldStep;
                else if (phase == typeof(WaitForEndOfFrame)) go = y is WaitForEndOfFrame;
                else if (y is WaitForFixedUpdate || y is WaitForEndOfFrame) go = false;
                else if (Time.frames <= c.yieldFrame) go = false;
                else if (y is WaitForSeconds) go = Time.gameTime >= c.resumeAt;
                else if (y is CustomYieldInstruction) go = !((CustomYieldInstruction)y).keepWaiting;
                else if (y is AsyncOperation) go = ((AsyncOperation)y).isDone;
                else go = true;
                if (go) Advance(c);
            }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour b, string method, float time, float rate) {
            invokes.Add(new InvokeEntry { target = b, method = method, at = Time.gameTime + time, rate = rate });
        }
        internal static void CancelInvoke(MonoBehaviour b, string method) {
            invokes.RemoveAll(e => e.target == b && (method == null || e.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour b, string method) {
            return invokes.Exists(e => e.target == b && (method == null || e.method == method));
        }
        static void RunInvokes() {
            foreach (InvokeEntry e in invokes.ToArray()) {
                if (!invokes.Contains(e) || e.at > Time.gameTime) continue;
                if (e.target.destroyed) { invokes.Remove(e); continue; }
                if (e.rate >= 0f) e.at += Math.Max(e.rate, 1e-4f); else invokes.Remove(e);
                if (!ScriptMessages.Call(e.target, e.method)) {
                    Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
                }
            }
        }
    }
}
