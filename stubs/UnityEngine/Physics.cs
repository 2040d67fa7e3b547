// Stand-in for the Unity engine's physics (not the engine): colliders and bodies keep their values; there is no
// simulated world, so a raycast hits nothing.
namespace UnityEngine {
    public class Collider : Component {
        public bool enabled { get; set; } = true;
    }
    public class BoxCollider : Collider {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }
    public class MeshCollider : Collider {
        public Mesh sharedMesh { get; set; }
    }
    public class Rigidbody : Component {
        public Vector3 velocity { get; set; }
    }

    public struct RaycastHit {
        public Collider collider { get; internal set; }
    }

    public static class Physics {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default(RaycastHit); return false; }
    }
}
