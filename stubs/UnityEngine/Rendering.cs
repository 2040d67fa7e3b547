// Stand-in for the Unity engine's rendering types (not the engine): cameras, renderers, lights, particles, screen and
// quality settings keep the values set on them; nothing is drawn.
using System;

namespace UnityEngine {
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public class Renderer : Component {
        Material[] materials_ = new Material[0];
        public bool enabled { get; set; } = true;
        // Nothing is culled here: an enabled renderer on an active object counts as on screen.
        public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }
        public bool castShadows { get; set; }
        public bool receiveShadows { get; set; }
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; }
        public Material sharedMaterial { get { return materials_.Length > 0 ? materials_[0] : null; } set { materials_ = new[] { value }; } }
        // As in the engine, reading material gives this renderer its own copy of the shared material.
        public Material material {
            get {
                if (materials_.Length > 0 && materials_[0] != null && !ownMaterial) { materials_[0] = new Material(materials_[0]); ownMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownMaterial = true; }
        }
        bool ownMaterial;
    }
    public class MeshRenderer : Renderer { }
    public class LineRenderer : Renderer {
        Vector3[] points = new Vector3[0];
        public void SetVertexCount(int count) { Array.Resize(ref points, count); }
        public void SetPosition(int index, Vector3 position) { points[index] = position; }
    }
    public class ParticleRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public class MeshFilter : Component {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Unlike Unity, which gives the filter its own copy of a shared mesh the first time mesh
        /// is read, this returns the shared mesh itself and makes a new empty one only when none is
        /// set.
        /// </summary>
        public Mesh mesh { get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Camera : Behaviour {
        public static Camera main {
            get {
                foreach (Object o in EngineLoop.FindObjects(typeof(Camera), false)) {
                    Camera c = (Camera)o;
                    if (c.enabled && c.tag == "MainCamera") return c;
                }
                return null;
            }
        }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        public RenderTexture targetTexture { get; set; }
        /// <summary>
        /// Render does nothing in this stub, while in Unity it renders the camera's view at once.
        /// </summary>
        public void Render() { }

        // Screen pixels map onto the camera's view: orthographic by its size, perspective by its field of view.
        public Vector3 WorldToScreenPoint(Vector3 p) {
            Vector3 v = transform.InverseTransformPoint(p);
            float h = orthographic ? orthographicSize : Math.Max(v.z, 1e-4f) * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            float sx = Screen.width / 2f, sy = Screen.height / 2f;
            return new Vector3(sx + v.x / h * sy, sy + v.y / h * sy, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) {
            float sx = Screen.width / 2f, sy = Screen.height / 2f;
            float h = orthographic ? orthographicSize : Math.Max(s.z, 1e-4f) * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            return transform.TransformPoint(new Vector3((s.x - sx) / sy * h, (s.y - sy) / sy * h, s.z));
        }
        public Ray ScreenPointToRay(Vector3 s) {
            if (orthographic) {
                Vector3 o = ScreenToWorldPoint(new Vector3(s.x, s.y, 0f));
                return new Ray(o, transform.forward);
            }
            Vector3 far = ScreenToWorldPoint(new Vector3(s.x, s.y, 1f));
            return new Ray(transform.position, far - transform.position);
        }
    }

    public class Light : Behaviour { }

    public class ParticleSystem : Component {
        public bool loop { get; set; } = true;
        public Color startColor { get; set; } = Color.white;
        /// <summary>
        /// Play, Stop and Emit do nothing in this stub, while in Unity they start, stop and emit
        /// particles.
        /// </summary>
        public void Play() { }
        public void Play(bool withChildren) { }
        public void Stop() { }
        public void Stop(bool withChildren) { }
        public void Emit(int count) { }
    }
    public class ParticleEmitter : Component {
        public bool emit { get; set; } = true;
    }

    public static class RenderSettings {
        public static bool fog { get; set; }
    }

    public static class QualitySettings {
        public static int antiAliasing { get; set; }
        public static int pixelLightCount { get; set; } = 4;
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Screen {
        /// <summary>
        /// Width and height are settable here and change only when set, while in Unity they are
        /// read-only and follow the real window.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        /// <summary>
        /// The dpi is fixed at 96 here, while Unity reports the display's real dpi, or 0 when it
        /// cannot tell.
        /// </summary>
        public static float dpi { get { return 96f; } }
        // Kept for the next start, as the engine keeps it in its prefs.
        public static bool fullScreen {
            get { return PlayerPrefs.GetInt("Screenmanager Is Fullscreen mode", 0) != 0; }
            set { PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", value ? 1 : 0); }
        }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; }
    }

    public static class SystemInfo {
        public static string deviceName { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static string graphicsDeviceName { get { return "None"; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static int graphicsDeviceVendorID { get { return 0; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static int graphicsPixelFillrate { get { return -1; } }
        public static int graphicsShaderLevel { get { return 0; } }
    }
}

namespace UnityEngine.Rendering {
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}
