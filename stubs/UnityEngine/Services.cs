// Stand-in for Unity's engine services: Time, Input, Cursor, Screen (a stand-in display),
// Application, PlayerPrefs (a plain text file in the working folder), Debug, Gizmos (editor
// drawing: nothing), LayerMask with the project's layer table, and the script attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = Engine.FrameTime;
        public static float timeScale { get; set; } = 1;
    }

    public enum KeyCode
    {
        R = 114
    }

    /// <summary>
    /// Buttons, keys and axes as a device reports them; the host holds and releases them, and each
    /// frame works out what went down and up since the last.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<string> s_held = new HashSet<string>();
        static HashSet<string> s_now = new HashSet<string>();
        static HashSet<string> s_last = new HashSet<string>();
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; private set; }

        public static void Press(string name) { s_held.Add(name); }
        public static void Release(string name) { s_held.Remove(name); }
        public static void SetAxis(string name, float value) { s_axes[name] = value; }
        public static void SetMouse(float x, float y) { mousePosition = new Vector3(x, y, 0); }

        /// <summary>
        /// Unknown axes read 0 and unknown buttons read as not held here, whereas Unity throws an
        /// ArgumentException for a name that is not set up in its input manager.
        /// </summary>
        public static float GetAxis(string name) { return s_axes.TryGetValue(name, out float v) ? v : 0; }
        public static bool GetButton(string name) { return s_now.Contains(name); }
        public static bool GetButtonDown(string name) { return s_now.Contains(name) && !s_last.Contains(name); }
        public static bool GetButtonUp(string name) { return !s_now.Contains(name) && s_last.Contains(name); }
        public static bool GetKeyDown(KeyCode key) { return GetButtonDown(key.ToString()); }

        internal static void BeginFrame()
        {
            s_last = s_now;
            s_now = new HashSet<string>(s_held);
        }

        internal static void Reset()
        {
            s_held.Clear();
            s_now.Clear();
            s_last.Clear();
            s_axes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen,
        FullScreenWindow,
        MaximizedWindow,
        Windowed
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
    }

    /// <summary>
    /// A stand-in display of 1920 x 1080 that lists each size at 60 and 144 Hz, as a real one does.
    /// </summary>
    public static class Screen
    {
        static readonly int[][] s_sizes = { new[] { 1280, 720 }, new[] { 1600, 900 }, new[] { 1920, 1080 } };

        public static int width { get; private set; }
        public static int height { get; private set; }
        public static FullScreenMode fullScreenMode { get; set; }
        public static bool fullScreen { get { return fullScreenMode != FullScreenMode.Windowed; } }

        /// <summary>
        /// This is always 1920 x 1080 at 144 Hz, whatever size the stub screen has been set to,
        /// whereas Unity gives the monitor's current mode.
        /// </summary>
        public static Resolution currentResolution { get { return new Resolution { width = 1920, height = 1080, refreshRate = 144 }; } }

        public static Resolution[] resolutions
        {
            get
            {
                List<Resolution> list = new List<Resolution>();
                foreach (int[] size in s_sizes)
                {
                    list.Add(new Resolution { width = size[0], height = size[1], refreshRate = 60 });
                    list.Add(new Resolution { width = size[0], height = size[1], refreshRate = 144 });
                }
                return list.ToArray();
            }
        }

        /// <summary>
        /// The new size applies at once and preferredRefreshRate is ignored, whereas Unity switches
        /// when the current frame ends and uses the refresh rate.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen, int preferredRefreshRate)
        {
            width = w;
            height = h;
            if (fullscreen != fullScreen)
            {
                fullScreenMode = fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
            }
        }

        internal static void Reset()
        {
            width = currentResolution.width;
            height = currentResolution.height;
            fullScreenMode = FullScreenMode.FullScreenWindow;
        }

        static Screen()
        {
            Reset();
        }
    }

    public static class Application
    {
        /// <summary>
        /// The version of the program that runs the game, as the player's settings give it.
        /// </summary>
        public static string version { get { return (Assembly.GetEntryAssembly() ?? typeof(Application).Assembly).GetName().Version.ToString(3); } }

        /// <summary>
        /// Ends the player: OnApplicationQuit goes out and the host stops.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.Broadcast("OnApplicationQuit");
            Engine.QuitRequested = true;
        }
    }

    /// <summary>
    /// Saved values, kept in PlayerPrefs.txt in the working folder (a line each: key, type, value),
    /// so they last from one run to the next.
    /// </summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();

        static PlayerPrefs()
        {
            Reload(true);
        }

        public static bool HasKey(string key) { return s_values.ContainsKey(key); }
        public static int GetInt(string key) { return s_values.TryGetValue(key, out object v) && v is int i ? i : 0; }
        public static float GetFloat(string key) { return s_values.TryGetValue(key, out object v) && v is float f ? f : 0; }
        /// <summary>
        /// Each Set here, and DeleteAll, rewrites the whole file at once, whereas Unity keeps
        /// changes in memory until PlayerPrefs.Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { s_values[key] = value; Save(); }
        public static void SetFloat(string key, float value) { s_values[key] = value; Save(); }

        public static void DeleteAll()
        {
            s_values.Clear();
            Save();
        }

        static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> kv in s_values)
            {
                string type = kv.Value is int ? "int" : "float";
                lines.Add(kv.Key + "\t" + type + "\t" + ((IFormattable)kv.Value).ToString(null, CultureInfo.InvariantCulture));
            }
            File.WriteAllLines(FileName, lines);
        }

        internal static void Reload(bool keepSaved)
        {
            s_values.Clear();
            if (!keepSaved)
            {
                File.Delete(FileName);
                return;
            }
            if (!File.Exists(FileName))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(FileName))
            {
                string[] parts = line.Split('\t');
                if (parts.Length == 3)
                {
                    s_values[parts[0]] = parts[1] == "int" ? (object)int.Parse(parts[2], CultureInfo.InvariantCulture) : float.Parse(parts[2], CultureInfo.InvariantCulture);
                }
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("Debug: " + message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        /// <summary>
        /// Both draw calls do nothing here, whereas Unity draws the line or ray in the scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// Nothing is drawn here, whereas Unity draws gizmos in the editor.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }

    /// <summary>
    /// The layer table, as Unity's tag manager keeps it: Unity's own layers, then the game's.
    /// </summary>
    public struct LayerMask
    {
        static readonly string[] s_layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "NoGrab", "NoGrabNoKnife", "Player", "Door", "FX" };

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_layers, layerName);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The argument is dropped here, whereas Unity's HeaderAttribute, MinAttribute and
        /// RangeAttribute keep their arguments as public fields for the inspector.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MinAttribute : Attribute
    {
        public MinAttribute(float min) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
}
