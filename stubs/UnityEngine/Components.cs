// Stand-ins for Unity's plain components and device services: Light, Renderer, RenderSettings,
// AudioSource (Play kept, no sound), Animator (SetBool kept), Input with a location service
// whose position the host sets (a GPS device stand-in), touches and mouse clicks the host
// injects, and Handheld.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
    }

    /// <summary>A plain top-down camera: a screen point is the ground point under it, at pixelsPerUnit.</summary>
    public class Camera : Behaviour
    {
        static Camera mainCamera;

        public float pixelsPerUnit = 2f;
        public Vector2 screenCenter = new Vector2(540, 960);

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                if (!mainCamera || !mainCamera.isActiveAndEnabled)
                    mainCamera = EngineLoop.SceneObjects().Where(go => go.activeInHierarchy && go.tag == "MainCamera")
                        .Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
                return mainCamera;
            }
            internal set { mainCamera = value; }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            return new Vector3(screenCenter.x + d.x * pixelsPerUnit, screenCenter.y + d.z * pixelsPerUnit, transform.position.y - position.y);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 ground = new Vector3(transform.position.x + (position.x - screenCenter.x) / pixelsPerUnit, transform.position.y,
                transform.position.z + (position.y - screenCenter.y) / pixelsPerUnit);
            return new Ray(ground, new Vector3(0, -1, 0));
        }
    }

    public class MeshRenderer : Renderer { }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }

        /// <summary>No sound here: the clip played is kept and printed.</summary>
        public void Play()
        {
            isPlaying = true;
            Debug.Log("[Audio] " + gameObject.name + " plays " + (clip != null ? clip.name : "nothing"));
        }

        public void Pause() { isPlaying = false; }
    }

    public class Animator : Behaviour
    {
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) { bools[name] = value; }

        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        public float latitude { get; internal set; }
        public float longitude { get; internal set; }
        public float horizontalAccuracy { get; internal set; }
        public double timestamp { get; internal set; }
    }

    public class LocationService
    {
        public LocationServiceStatus status { get; private set; } = LocationServiceStatus.Stopped;
        public LocationInfo lastData { get; private set; }

        public void Start() { status = LocationServiceStatus.Running; }

        /// <summary>The device moves: the host's gps command.</summary>
        public void SetPosition(float latitude, float longitude)
        {
            lastData = new LocationInfo
            {
                latitude = latitude,
                longitude = longitude,
                horizontalAccuracy = 5f,
                timestamp = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds
            };
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        public static LocationService location { get; internal set; } = new LocationService();

        /// <summary>The touches of this frame, set by the host.</summary>
        public static Touch[] touches { get; set; } = new Touch[0];

        /// <summary>The mouse buttons pressed this frame, set by the host.</summary>
        public static readonly HashSet<int> mouseButtonsDown = new HashSet<int>();

        public static bool GetMouseButtonDown(int button) { return mouseButtonsDown.Contains(button); }

        /// <summary>A touch or click lasts one frame.</summary>
        internal static void EndFrame()
        {
            touches = new Touch[0];
            mouseButtonsDown.Clear();
        }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
            Debug.Log("[Handheld] vibrate");
        }
    }
}
