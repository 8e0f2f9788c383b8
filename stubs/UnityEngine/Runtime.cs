// Stands in for the Unity engine: application, screen, device, time, input and saved preferences.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsPlayer,
        LinuxPlayer,
        OSXPlayer,
        Android
    }

    public enum SystemLanguage
    {
        English,
        French
    }

    public enum ScreenOrientation
    {
        Portrait,
        Landscape
    }

    public enum DeviceType
    {
        Unknown,
        Handheld,
        Desktop
    }

    /// <summary>The running program.</summary>
    public static class Application
    {
        public static bool isEditor = false;
        public static bool isWebPlayer = false;
        public static string absoluteURL = string.Empty;
        public static int targetFrameRate = -1;
        public static SystemLanguage systemLanguage = SystemLanguage.English;

        /// <summary>Name of the last level asked for; no level is loaded here.</summary>
        public static string loadedLevelName = string.Empty;

        /// <summary>The level LoadLevel asked for, until the host has loaded it (then null).</summary>
        public static string levelToLoad;

        /// <summary>Set once Quit was asked for; the host ends the program.</summary>
        public static bool isQuitRequested;

        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsWindows())
                {
                    return RuntimePlatform.WindowsPlayer;
                }
                return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        public static void LoadLevel(string name)
        {
            loadedLevelName = name;
            levelToLoad = name;
        }

        public static void Quit()
        {
            isQuitRequested = true;
        }
    }

    /// <summary>A display mode.</summary>
    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
    }

    /// <summary>The screen: a fixed size of 960 x 600 pixels unless SetResolution changes it.</summary>
    public static class Screen
    {
        public static int width = 960;
        public static int height = 600;
        public static bool showCursor = true;
        public static ScreenOrientation orientation = ScreenOrientation.Landscape;

        public static Resolution[] resolutions
        {
            get { return new Resolution[] { new Resolution { width = width, height = height, refreshRate = 60 } }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    /// <summary>The device, as .NET sees it.</summary>
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return Environment.MachineName + "-" + Environment.UserName; }
        }

        public static string deviceModel
        {
            get { return Environment.OSVersion.Platform.ToString(); }
        }

        public static string deviceName
        {
            get { return Environment.MachineName; }
        }

        public static DeviceType deviceType
        {
            get { return DeviceType.Desktop; }
        }

        public static string operatingSystem
        {
            get { return Environment.OSVersion.ToString(); }
        }

        /// <summary>System memory in MB.</summary>
        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }

        /// <summary>Graphics memory in MB (none here).</summary>
        public static int graphicsMemorySize
        {
            get { return 0; }
        }
    }

    /// <summary>Frame time, set by the host each frame.</summary>
    public static class Time
    {
        public static float deltaTime = 1f / 60;
    }

    /// <summary>
    /// Values kept under string keys, saved by Save to PlayerPrefs.txt beside the program and read
    /// back from it at the first use.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, int> m_Ints;

        private static string FilePath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"); }
        }

        private static Dictionary<string, int> Ints
        {
            get
            {
                if (m_Ints == null)
                {
                    m_Ints = new Dictionary<string, int>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int separator = line.LastIndexOf('=');
                            m_Ints[line.Substring(0, separator)] = int.Parse(line.Substring(separator + 1), CultureInfo.InvariantCulture);
                        }
                    }
                }
                return m_Ints;
            }
        }

        public static int GetInt(string key)
        {
            int value;
            return Ints.TryGetValue(key, out value) ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            Ints[key] = value;
        }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, int> pair in Ints)
            {
                lines.Add(pair.Key + "=" + pair.Value.ToString(CultureInfo.InvariantCulture));
            }
            File.WriteAllLines(FilePath, lines);
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    /// <summary>One finger on the screen.</summary>
    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32,
        Plus = 43,
        Minus = 45,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Home = 278,
        RightShift = 303,
        LeftShift = 304,
        Menu = 319
    }

    /// <summary>
    /// Keys, mouse and touches as the host feeds them (screen space: y upwards). With no host
    /// input nothing is pressed.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static readonly HashSet<int> MouseButtonsHeld = new HashSet<int>();
        public static readonly HashSet<KeyCode> KeysHeld = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> KeysDownThisFrame = new HashSet<KeyCode>();
        public static readonly List<Touch> Touches = new List<Touch>();
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();

        public static int touchCount
        {
            get { return Touches.Count; }
        }

        public static bool anyKeyDown
        {
            get { return KeysDownThisFrame.Count > 0; }
        }

        public static Touch GetTouch(int index)
        {
            return Touches[index];
        }

        public static bool GetKey(KeyCode key)
        {
            return KeysHeld.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return KeysDownThisFrame.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return MouseButtonsHeld.Contains(button);
        }

        public static float GetAxis(string axisName)
        {
            float value;
            return Axes.TryGetValue(axisName, out value) ? value : 0f;
        }
    }

    /// <summary>The Java bridge; there is no Java VM here, so calls do nothing.</summary>
    public static class AndroidJNI
    {
        public static int AttachCurrentThread()
        {
            return 0;
        }
    }

    /// <summary>A Java class; there is no Java VM here, so calls do nothing.</summary>
    public class AndroidJavaClass
    {
        public AndroidJavaClass(string className)
        {
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }
    }
}
