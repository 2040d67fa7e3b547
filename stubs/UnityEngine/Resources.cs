// Stand-in for the Unity engine's Resources (not the engine): there are no assets, so Load answers the blank
// placeholder of the type asked for (an empty asset, or an inactive prefab GameObject), the same one for the same path.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public static class Resources {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        internal static void ResetCache() { loaded.Clear(); }
        internal static IEnumerable<Object> LoadedAssets() { return new List<Object>(loaded.Values); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance) {
            string key = systemTypeInstance.FullName + "|" + path;
            Object o;
            if (loaded.TryGetValue(key, out o) && o != null) return o;
            o = EngineSerializer.Placeholder(systemTypeInstance, path);
            if (o != null) loaded[key] = o;
            return o;
        }

        public static Object[] FindObjectsOfTypeAll(Type type) { return EngineLoop.FindObjects(type, true).ToArray(); }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
    }
}
