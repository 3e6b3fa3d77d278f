// Stand-in for the Unity engine: input, application, player prefs, scenes, animator, audio.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
        public int fingerId;
    }

    /// <summary>Reads what the host set in EngineHost; button edges come from the change between frames.</summary>
    public static class Input
    {
        static bool held, wasHeld;

        internal static void BeginFrame()
        {
            wasHeld = held;
            held = EngineHost.mouseHeld;
        }

        internal static void Reset() => held = wasHeld = false;

        public static Vector3 mousePosition => EngineHost.mousePosition;
        public static bool GetMouseButtonDown(int button) => button == 0 && held && !wasHeld;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonUp(int button) => button == 0 && !held && wasHeld;
        public static int touchCount => EngineHost.touches.Count;
        public static Touch GetTouch(int index) => EngineHost.touches[index];
        public static bool GetKey(string name) => EngineHost.keysHeld.Contains(name);
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? EngineHost.scroll : 0f;
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static string persistentDataPath => EngineHost.persistentDataPath;
    }

    /// <summary>Read from a file in the persistent data folder at start (EngineHost.Reset) and written
    /// there by Save when the player quits, as Unity keeps them between runs.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static void SetFloat(string key, float value) => values[key] = value;

        /// <summary>Forgets the values in memory and reads those the last quit wrote, if any: a line
        /// "key TAB int|float TAB value" each.</summary>
        internal static void Load()
        {
            values.Clear();
            string path = FilePath;
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                if (parts.Length == 3)
                {
                    values[parts[0]] = parts[1] == "int"
                        ? int.Parse(parts[2], CultureInfo.InvariantCulture)
                        : (object)float.Parse(parts[2], CultureInfo.InvariantCulture);
                }
            }
        }

        public static void Save()
        {
            var lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in values)
            {
                lines.Add(pair.Key + "\t" + (pair.Value is int ? "int" : "float") + "\t" + Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
            }
            File.WriteAllLines(FilePath, lines);
        }
    }

    /// <summary>Bool and float parameters; the host can hang events on a bool taking a value, as a clip's
    /// animation events would be: the function is sent to this object after the delay in scaled time.</summary>
    public class Animator : Behaviour
    {
        [System.Serializable]
        sealed class Event
        {
            public string parameter, function;
            public bool value;
            public float delay;
        }

        [SerializeField] List<Event> events = new List<Event>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void AddEvent(string parameter, bool value, string function, float delay) =>
            events.Add(new Event { parameter = parameter, value = value, function = function, delay = delay });

        public bool GetBool(string name) => bools.TryGetValue(name, out bool b) && b;

        public void SetBool(string name, bool value)
        {
            if (GetBool(name) == value)
            {
                return;
            }
            bools[name] = value;
            foreach (Event e in events)
            {
                if (e.parameter == name && e.value == value)
                {
                    EngineHost.animationEvents.Add((this, e.function, Time.timeExact + e.delay));
                }
            }
        }

        public float GetFloat(string name) => floats.TryGetValue(name, out float f) ? f : 0f;
        public void SetFloat(string name, float value) => floats[name] = value;
    }

    public class AudioClip : Object
    {
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }

    /// <summary>Plays nothing: each play adds the clip's name to EngineHost.soundLog.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        bool playing;
        double endTime;

        /// <summary>True from Play until the clip's length has passed in scaled time (or Stop).</summary>
        public bool isPlaying => playing && Time.timeExact < endTime;

        public void Play()
        {
            if (clip != null && isActiveAndEnabled)
            {
                playing = true;
                endTime = Time.timeExact + clip.length;
                EngineHost.soundLog.Add(clip.name);
            }
        }

        public void Stop() => playing = false;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null && isActiveAndEnabled)
            {
                EngineHost.soundLog.Add(clip.name);
            }
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            if (clip != null)
            {
                EngineHost.soundLog.Add(clip.name);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene changes at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => EngineHost.pendingScene = sceneBuildIndex;
    }
}
