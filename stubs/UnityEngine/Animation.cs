// Stand-in for the Unity engine's Animation and Animator (not the engine): they keep the state and parameters set on
// them; no clip moves anything.
using System.Collections.Generic;

namespace UnityEngine {
    public sealed class AnimationState {
        public string name { get; internal set; }
        public float length { get; set; }
        public float time { get; set; }
    }

    public class Animation : Behaviour {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        string playing;

        public AnimationState this[string name] {
            get {
                AnimationState s;
                // Here an unknown name creates a new empty state. Unity's indexer returns null for
                // a clip the component does not have.
                if (!states.TryGetValue(name, out s)) { s = new AnimationState { name = name }; states[name] = s; }
                return s;
            }
        }
        public bool Play() { return playing != null || states.Count > 0; }
        /// <summary>
        /// Here this always returns true and creates the state. Unity returns false when no clip of
        /// that name exists.
        /// </summary>
        public bool Play(string name) { playing = name; this[name].time = 0f; return true; }
        public void CrossFade(string name) { Play(name); }
        /// <summary>
        /// Here fadeLength is ignored and the clip switches at once, whereas Unity blends over that
        /// time.
        /// </summary>
        public void CrossFade(string name, float fadeLength) { Play(name); }
        /// <summary>
        /// Here a queued clip starts only if nothing is playing, and it never follows the current
        /// clip. Unity plays a queued clip after the others finish.
        /// </summary>
        public AnimationState PlayQueued(string name) { if (playing == null) playing = name; return this[name]; }
        public bool IsPlaying(string name) { return playing == name; }
        public void Stop() { playing = null; }
        public void Stop(string name) { if (playing == name) playing = null; }
    }

    public struct AnimatorStateInfo {
        public int nameHash { get; internal set; }
    }

    public class Animator : Behaviour {
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        int state;

        public static int StringToHash(string name) {
            unchecked {
                int h = (int)2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                return h;
            }
        }
        public float speed { get; set; } = 1f;
        /// <summary>
        /// Here this is fixed at 1, whereas Unity reports the controller's layer count.
        /// </summary>
        public int layerCount { get { return 1; } }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { nameHash = state }; }
        /// <summary>
        /// Here this is always false. Unity returns true while a transition is blending two states.
        /// </summary>
        public bool IsInTransition(int layerIndex) { return false; }
        public void Play(string stateName) { state = StringToHash(stateName); }
        public void Play(int stateNameHash) { state = stateNameHash; }
        public void Play(string stateName, int layer, float normalizedTime) { Play(stateName); }
        public void Play(int stateNameHash, int layer, float normalizedTime) { Play(stateNameHash); }
        public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }

        T Get<T>(int id) { object v; return parameters.TryGetValue(id, out v) && v is T ? (T)v : default(T); }
        public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
        public bool GetBool(int id) { return Get<bool>(id); }
        public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { parameters[id] = value; }
        public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
        public float GetFloat(int id) { return Get<float>(id); }
        public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { parameters[id] = value; }
        public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { parameters[id] = value; }
    }
}
