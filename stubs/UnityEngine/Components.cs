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
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    /// <summary>Records the state played; parameters drive nothing.</summary>
    public class Animator : Behaviour
    {
        /// <summary>The last state passed to Play (null before any).</summary>
        [field: NonSerialized] public string currentState { get; private set; }
        public void Play(string stateName) { currentState = stateName; }
        public void SetInteger(string name, int value) { }
    }

    /// <summary>Plays nothing: there is no audio device; only its fields.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;
        public void Play() { }
        public void Stop() { }
        public void PlayOneShot(AudioClip clip) { }
    }

    /// <summary>Shows nothing.</summary>
    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    /// <summary>Orthographic; a 1920x1080 screen shows world x -9.6..9.6 and y -5.4..5.4 around
    /// the camera's position.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize => 5.4f;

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
    }

    /// <summary>Set by the player.</summary>
    public static class Application
    {
        public static string version { get; set; }
        public static string persistentDataPath { get; set; }
        public static string streamingAssetsPath { get; set; }
    }

    /// <summary>Writes one line to Console.Out (looked up at each call).</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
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
        public static int GetInt(string key)
            => Data.TryGetValue(key, out string s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : 0;
        public static void SetInt(string key, int value)
        {
            Data[key] = value.ToString(CultureInfo.InvariantCulture);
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
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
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
