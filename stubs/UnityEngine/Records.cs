// Stand-in for the rest of the Unity engine API that the scripts call: Time, Input (set by the host),
// PlayerPrefs (in memory), SceneManager, and records with no output of their own: ParticleSystem,
// AudioSource, AudioClip, Animation, Renderer, Material, Mesh and Cursor.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now, realtime;
        internal static bool inFixedStep;
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
        public static float time => (float)now;
        public static float realtimeSinceStartup => (float)realtime;
        /// <summary>
        /// This stub fixes a frame at one sixtieth of a second, where Unity measures the real time
        /// between frames.
        /// </summary>
        public static float unscaledDeltaTime => 1f / 60;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : unscaledDeltaTime * timeScale;
    }

    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly HashSet<string> down = new HashSet<string>();
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);
        public static bool GetKeyDown(string name) => down.Contains(name);
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteAll() => values.Clear();
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, playOnAwake = true, isPlaying;
        public float pitch = 1;

        public void Play()
        {
            isPlaying = true;
            if (!loop && clip != null) Host.oneShots.Add(clip.name);
        }

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null) Host.oneShots.Add(clip.name);
        }
    }

    public class ParticleSystem : Component
    {
        public float startSpeed, startSize, rateOverTime;
        public Color startColor;
        public void Play() { }
        public void Stop() { }
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float startSpeed { get => system.startSpeed; set => system.startSpeed = value; }
            public float startSize { get => system.startSize; set => system.startSize = value; }
            public Color startColor { get => system.startColor; set => system.startColor = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public float rateOverTime { get => system.rateOverTime; set => system.rateOverTime = value; }
        }
    }

    public class Animation : Behaviour
    {
        public void Play() { }
    }

    public class Material : Object
    {
        public Vector2 textureOffset;
        public void SetTextureOffset(string name, Vector2 value) => textureOffset = value;
    }

    public class Renderer : Behaviour
    {
        public Material sharedMaterial;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices;
        public Vector2[] uv, uv2;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    /// <summary>Loads when the next frame starts, from the scenes the host registered.</summary>
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Host.pendingScene = sceneBuildIndex;
        public static void LoadScene(string sceneName) => Host.pendingScene = Host.SceneIndex(sceneName);
        public static Scene GetActiveScene() => Host.activeScene;
    }
}
