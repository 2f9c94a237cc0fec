// Plain stand-in for the Unity engine's assorted components and services: renderers, Animator,
// AudioSource, ParticleSystem, Camera, CanvasGroup, Application, Debug, PlayerPrefs, Screen and
// friends. They hold plain state and produce no output (no graphics or audio device here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        public Material() { }
        public Material(Material source) { color = source.color; name = source.name; }
    }

    public class Sprite : Object { }

    public class AudioClip : Object
    {
        /// <summary>Seconds; settable here since there is no audio data.</summary>
        public float length { get; set; }
    }

    public class Renderer : Component
    {
        [NonSerialized] Material mat;
        [NonSerialized] internal bool visible;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>This renderer's own material (made on first use).</summary>
        public Material material { get => mat ?? (mat = new Material()); set => mat = value; }
        public Material sharedMaterial { get => material; set => mat = value; }
        public bool isVisible => visible;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
        public bool flipX { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 1f;
        public void Clear() { }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    /// <summary>Records the state played and the parameters set.</summary>
    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        /// <summary>The last state passed to Play (null before any).</summary>
        [field: NonSerialized] public string currentState { get; private set; }
        public float speed { get; set; } = 1f;
        public void Play(string stateName) { Play(stateName, -1); }
        public void Play(string stateName, int layer) { currentState = stateName; }
        public void Play(string stateName, int layer, float normalizedTime) { currentState = stateName; }
        public void SetInteger(string name, int value) { ints[name] = value; }
        public int GetInteger(string name) => ints.TryGetValue(name, out int v) ? v : 0;
    }

    /// <summary>Plays nothing: fields and Play/Stop state only.</summary>
    public class AudioSource : Behaviour
    {
        [NonSerialized] bool playing;
        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;
        public bool isPlaying => playing;
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public void Pause() { playing = false; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool playing;
        public bool isPlaying => playing;
        public void Play() { playing = true; }
        public void Play(bool withChildren) { playing = true; }
        public void Stop() { playing = false; }
        public void Stop(bool withChildren) { playing = false; }
        public void Clear() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    /// <summary>Orthographic; a 1920x1080 screen shows world x -9.6..9.6 and y -5.4..5.4 around
    /// the camera's position.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5.4f;
        public bool orthographic { get; set; } = true;

        /// <summary>The active camera on an object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        float UnitsPerPixel => 2f * orthographicSize / Screen.height;

        /// <summary>z is kept.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float u = UnitsPerPixel;
            return new Vector3(c.x + (position.x - Screen.width / 2f) * u, c.y + (position.y - Screen.height / 2f) * u, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float u = UnitsPerPixel;
            return new Vector3((position.x - c.x) / u + Screen.width / 2f, (position.y - c.y) / u + Screen.height / 2f, position.z);
        }
    }

    public static class Application
    {
        static string dataPath;
        public static string version { get; set; } = "1.0";
        /// <summary>Defaults to a folder under the temp dir.</summary>
        public static string persistentDataPath
        {
            get => dataPath ?? (dataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data"));
            set => dataPath = value;
        }
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static bool isEditor => false;
    }

    /// <summary>Writes one line to Console.Out (looked up at each call).</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Engine.LogException(exception); }
    }

    /// <summary>Kept in PlayerPrefs.txt in Application.persistentDataPath, written at each set.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Data
        {
            get
            {
                if (data == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    data = new Dictionary<string, string>();
                    if (File.Exists(loadedFrom))
                        foreach (string line in File.ReadAllLines(loadedFrom))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) data[line.Substring(0, tab)] = line.Substring(tab + 1);
                        }
                }
                return data;
            }
        }

        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue)
            => Data.TryGetValue(key, out string s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static float GetFloat(string key, float defaultValue = 0f)
            => Data.TryGetValue(key, out string s) && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : defaultValue;
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out string s) ? s : defaultValue;
        public static void SetString(string key, string value) { Set(key, value); }
        public static void DeleteKey(string key) { Data.Remove(key); Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }

        static void Set(string key, string value) { Data[key] = value; Save(); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            var lines = new List<string>();
            foreach (KeyValuePair<string, string> kv in Data) lines.Add(kv.Key + "\t" + kv.Value);
            File.WriteAllLines(FilePath, lines);
        }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Handheld
    {
        public static void Vibrate() { }
    }

    public static class GUIUtility
    {
        /// <summary>Stays 0: no immediate-mode GUI here.</summary>
        public static int hotControl { get; set; }
    }
}
