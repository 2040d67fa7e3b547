// Stand-in for the Unity engine's UnityEngine.SocialPlatforms namespace (not the engine): three scripts import it and
// use none of its types; this one type only makes the namespace exist.
namespace UnityEngine.SocialPlatforms {
    public enum TimeScope { Today = 0, Week = 1, AllTime = 2 }
}
