// Stand-in for the Unity engine (UnityEngine.dll): Time, Screen, Input, Debug, Resources,
// PlayerPrefs, Application and the small enums and attributes the game uses. Input, time and the
// screen size come from the host (UnityEngine.Host.Player); PlayerPrefs live in the file that the
// environment variable PHONICS_PLAYERPREFS names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.Host;

namespace UnityEngine
{
    public static class Time
    {
        private static float _timeScale = 1;

        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }

        /// <summary>
        /// Always equals Time.time here, while Unity's value restarts from zero each time a scene
        /// is loaded.
        /// </summary>
        public static float timeSinceLevelLoad
        {
            get { return time; }
        }

        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value; }
        }
    }

    public static class Screen
    {
        private static int _width = 1280;
        private static int _height = 800;

        public static int width
        {
            get { return _width; }
        }

        public static int height
        {
            get { return _height; }
        }

        /// <summary>
        /// The fullscreen argument is ignored; Unity applies it along with the size.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            _width = width;
            _height = height;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }

        public Vector2 position { get; set; }

        public Vector2 deltaPosition { get; set; }

        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Touch[] touchList = new Touch[0];
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static int touchCount
        {
            get { return touchList.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return touchList[index];
        }

        public static Vector3 mousePosition { get; internal set; }

        internal static bool mouseHeld;
        internal static bool mouseWasHeld;

        /// <summary>
        /// Only button 0 is ever reported as held, so the right and middle buttons always give
        /// false, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button)
        {
            return button == 0 && mouseHeld;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseHeld && !mouseWasHeld;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !mouseHeld && mouseWasHeld;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Prints only when the PHONICS_DEBUG environment variable is set, while Unity always logs.
        /// </summary>
        public static void Log(object message)
        {
            if (Environment.GetEnvironmentVariable("PHONICS_DEBUG") != null)
            {
                Console.Error.WriteLine(message);
            }
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("error: " + message);
        }

        /// <summary>
        /// The context object is ignored; Unity uses it to point at the object in the editor.
        /// </summary>
        public static void LogError(object message, Object context)
        {
            LogError(message);
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            Player.QuitRequested = true;
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();

        public static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        private static Object Load(string path, Type type)
        {
            Object asset;
            var key = type.Name + ":" + path;
            if (Loaded.TryGetValue(key, out asset) && asset != null)
            {
                return asset;
            }
            asset = type == typeof(GameObject) || type == typeof(Object) ? Player.Prefab(path) : null;
            // When no prefab is found, any file under Root matching the path is read as a
            // TextAsset whatever type was asked for. With no file, an AudioClip, a Material or a
            // 256x256 Texture2D is made up and cached. Unity returns null for an asset that does
            // not exist.
            if (asset == null)
            {
                var file = Directory.Exists(Path.GetDirectoryName(Path.Combine(Root, path)))
                    ? Directory.GetFiles(Path.GetDirectoryName(Path.Combine(Root, path)), Path.GetFileName(path) + ".*").FirstOrDefault()
                    : null;
                if (file != null)
                {
                    asset = new TextAsset(File.ReadAllText(file));
                }
                else if (type == typeof(AudioClip))
                {
                    asset = new AudioClip();
                }
                else if (type == typeof(Material))
                {
                    asset = new Material();
                }
                else if (type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Object))
                {
                    asset = new Texture2D(256, 256);
                }
                else
                {
                    return null;
                }
                asset.name = path;
            }
            Loaded[key] = asset;
            return asset;
        }

        /// <summary> Frees the asset's memory: the next Load reads it again; references stay usable. </summary>
        public static void UnloadAsset(Object asset)
        {
            foreach (var pair in Loaded.Where(p => ReferenceEquals(p.Value, asset)).ToList())
            {
                Loaded.Remove(pair.Key);
            }
        }

        internal static void Clear()
        {
            Loaded.Clear();
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values;

        private static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("PHONICS_PLAYERPREFS") ?? Path.Combine(Path.GetTempPath(), "phonics-playerprefs.txt"); }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return _values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue)
        {
            string value;
            return Values.TryGetValue(key, out value) ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString(CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        internal static void Reload()
        {
            _values = null;
        }
    }

    public struct LayerMask
    {
        private static readonly List<string> Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", string.Empty, "Water", "UI" };

        /// <summary>
        /// An unknown name is added to the list and gets the next index, while Unity returns -1 for
        /// a layer name that is not defined.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (!Names.Contains(layerName))
            {
                Names.Add(layerName);
            }
            return Names.IndexOf(layerName);
        }
    }

    public enum TextAlignment
    {
        Left,
        Center,
        Right
    }

    public enum TextureFormat
    {
        ARGB32 = 5,
        RGBA32 = 4
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
