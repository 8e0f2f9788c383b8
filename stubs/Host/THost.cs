// Stands in for the Unity engine's player: makes the scene objects, then calls Start once and Update and OnGUI every frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Loader;
using Player;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// A click on the button showing Text, made from frame Frame on (as soon as that button is
    /// drawn; counted from the first frame the scene Scene shows loaded, when Scene is set).
    /// </summary>
    public class TClick
    {
        public int Frame;
        public string Scene;
        public string Text;
    }

    /// <summary>
    /// The pointer at a point of the screen, in GUI space (pixels from the top left), from frame
    /// Frame on (counted from the first frame the scene Scene shows loaded, when Scene is set).
    /// A press holds the mouse's first button, or a finger with IsTouch, for Frames frames while
    /// it goes from From to To (a drag when they differ), then lets go for a frame; it also clicks
    /// the GUI button at From. Without IsPress the mouse only moves to From.
    /// </summary>
    public class TPointer
    {
        public int Frame;
        public string Scene;
        public Vector2 From;
        public Vector2 To;
        public int Frames = 2;
        public bool IsPress;
        public bool IsTouch;
    }

    /// <summary>Keys pressed together for one frame, from frame Frame on (counted as for TPointer).</summary>
    public class TKeyPress
    {
        public int Frame;
        public string Scene;
        public KeyCode[] Keys;
    }

    /// <summary>
    /// The player: levels, scripts and frames. It prints each scene the game shows and, once per
    /// scene, each text the GUI draws (buttons in brackets).
    /// </summary>
    public class THost
    {
        public readonly List<TClick> Clicks = new List<TClick>();
        public readonly List<TPointer> Pointers = new List<TPointer>();
        public readonly List<TKeyPress> Keys = new List<TKeyPress>();
        public string UntilScene;
        public int MaxFrames = 3000;

        /// <summary>The frames played once UntilScene shows loaded.</summary>
        public int FramesAfterUntil = 180;

        /// <summary>Called after each frame with its number (tests follow the game with it).</summary>
        public Action<int> OnFrame;
        public TextWriter Output = Console.Out;

        private readonly List<MonoBehaviour> m_Behaviours = new List<MonoBehaviour>();
        private readonly HashSet<MonoBehaviour> m_Started = new HashSet<MonoBehaviour>();
        private readonly HashSet<string> m_Shown = new HashSet<string>();
        private List<KeyValuePair<Rect, string>> m_Buttons = new List<KeyValuePair<Rect, string>>();
        private List<KeyValuePair<Rect, string>> m_ButtonsDrawn = new List<KeyValuePair<Rect, string>>();
        private string m_SceneName;
        private readonly Dictionary<string, int> m_LoadedFrames = new Dictionary<string, int>();
        private TPointer m_Pointer;
        private int m_PointerStep;
        private Vector2 m_PointerLast;

        /// <summary>The class of the scene shown last (null before the first).</summary>
        public string SceneName
        {
            get { return m_SceneName; }
        }

        /// <summary>
        /// Plays up to MaxFrames frames at 60 a second, or FramesAfterUntil more (3 seconds) once
        /// UntilScene shows loaded (so that its texts print); true if UntilScene was reached.
        /// </summary>
        public bool Run()
        {
            Application.isEditor = true;
            GUI.Drawn = OnDrawn;
            TLoggerUnity.GetSingleton().AddOnExceptionLogged((e, messageFunc) => Show("exception in " + messageFunc() + ": " + e));
            LoadLevel(true);
            bool isReached = false;
            int lastFrame = MaxFrames;
            for (int frame = 0; frame < lastFrame && !Application.isQuitRequested; frame++)
            {
                DateTime frameEnd = DateTime.UtcNow.AddSeconds(Time.deltaTime);
                QueueClicks(frame);
                FeedInput(frame);
                Call("Start", m_Behaviours.FindAll(behaviour => m_Started.Add(behaviour)));
                Call("Update", m_Behaviours);
                Call("OnGUI", m_Behaviours);
                GUI.QueuedClicks.Clear();
                m_Buttons = m_ButtonsDrawn;
                m_ButtonsDrawn = new List<KeyValuePair<Rect, string>>();
                if (Application.levelToLoad != null)
                {
                    Output.WriteLine("level " + Application.levelToLoad);
                    Application.levelToLoad = null;
                    LoadLevel(false);
                }
                FollowScene();
                if (TScene.CurrentScene != null && !TScene.CurrentScene.IsLoading && !m_LoadedFrames.ContainsKey(m_SceneName))
                {
                    m_LoadedFrames[m_SceneName] = frame;
                }
                OnFrame?.Invoke(frame);
                if (!isReached && UntilScene != null && m_LoadedFrames.ContainsKey(UntilScene))
                {
                    isReached = true;
                    lastFrame = frame + FramesAfterUntil;
                }
                TimeSpan wait = frameEnd - DateTime.UtcNow;
                if (wait > TimeSpan.Zero)
                {
                    Thread.Sleep(wait);
                }
            }
            if (isReached || UntilScene == null)
            {
                return true;
            }
            if (TLoaderSingleton.BASE_URL != string.Empty)
            {
                TLoaderSingleton loader = TLoaderSingleton.GetSingleton();
                Output.WriteLine("loader: IsReady " + loader.IsReady + ", during loading " + loader.RessourceLoader.IsDuringLoading(true, false)
                    + " (unit types " + loader.RessourceLoader.UnitTypeLoader.IsDuringLoading() + ")");
            }
            Output.WriteLine("stopped in " + m_SceneName + "; last log lines:");
            Output.WriteLine(TLoggerUnity.GetLastLogLines());
            return false;
        }

        /// <summary>
        /// The objects of a level: the start level has the start page, the GUI manager, the camera
        /// and the two SDK receivers; the other levels the GUI manager and the camera. The SDK
        /// receivers (DontDestroyOnLoad) are the only objects that outlive a level.
        /// </summary>
        private void LoadLevel(bool isStartLevel)
        {
            m_Behaviours.RemoveAll(behaviour => !(behaviour is STapJoyScript || behaviour is AdBuddizListener));
            GUISkin skin = new GUISkin();
            if (isStartLevel)
            {
                SPageStart pageStart = new GameObject("PageStart").AddComponent<SPageStart>();
                pageStart.GUISkinMain = skin;
                pageStart.Logo = new Texture2D(256, 128);
                pageStart.TapjoyLogo = new Texture2D(64, 64);
                m_Behaviours.Add(pageStart);
            }
            SGUIManagerScript guiManager = new GameObject("GUIManager").AddComponent<SGUIManagerScript>();
            guiManager.GUISkinMain = skin;
            guiManager.Font = new Font();
            guiManager.FontSmall = new Font();
            guiManager.m_styleButton = new GUIStyle();
            m_Behaviours.Add(guiManager);
            GameObject camera = new GameObject("Main Camera");
            camera.AddComponent<Camera>();
            m_Behaviours.Add(camera.AddComponent<SMainCamera2DScript>());
            if (isStartLevel)
            {
                m_Behaviours.Add(new GameObject("TapJoyReceiver").AddComponent<STapJoyScript>());
                m_Behaviours.Add(new GameObject("AdBuddizListener").AddComponent<AdBuddizListener>());
            }
        }

        /// <summary>Calls the script method of that name on each enabled behaviour; an exception is shown and the others go on.</summary>
        private void Call(string methodName, List<MonoBehaviour> behaviours)
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method != null && behaviour.enabled)
                {
                    try
                    {
                        method.Invoke(behaviour, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Show("exception in " + behaviour.GetType().Name + "." + methodName + ": " + e.InnerException);
                    }
                }
            }
        }

        /// <summary>Queues the due clicks on the rectangle their button had in the previous frame.</summary>
        private void QueueClicks(int frame)
        {
            foreach (TClick click in Clicks.FindAll(click => IsDue(frame, click.Frame, click.Scene)))
            {
                KeyValuePair<Rect, string> button = m_Buttons.Find(drawn => drawn.Value == click.Text);
                if (button.Value != null)
                {
                    Output.WriteLine("click [" + click.Text + "]");
                    GUI.QueuedClicks.Add(button.Key.center);
                    Clicks.Remove(click);
                }
            }
        }

        /// <summary>Whether an input of that frame, counted from that scene's first loaded frame (or from the start), is due.</summary>
        private bool IsDue(int frame, int inputFrame, string scene)
        {
            int loadedFrame = 0;
            return (scene == null || m_LoadedFrames.TryGetValue(scene, out loadedFrame)) && frame >= loadedFrame + inputFrame;
        }

        /// <summary>
        /// Sets the engine's input of this frame: the keys due, pressed for this frame only; the
        /// pointer's press under way, or else the next one due.
        /// </summary>
        private void FeedInput(int frame)
        {
            Input.KeysHeld.Clear();
            Input.KeysDownThisFrame.Clear();
            foreach (TKeyPress press in Keys.FindAll(press => IsDue(frame, press.Frame, press.Scene)))
            {
                Output.WriteLine("key " + string.Join("+", press.Keys));
                Input.KeysHeld.UnionWith(press.Keys);
                Input.KeysDownThisFrame.UnionWith(press.Keys);
                Keys.Remove(press);
            }
            Input.MouseButtonsHeld.Clear();
            Input.Touches.Clear();
            if (m_Pointer == null)
            {
                m_Pointer = Pointers.Find(pointer => IsDue(frame, pointer.Frame, pointer.Scene));
                if (m_Pointer == null)
                {
                    return;
                }
                Pointers.Remove(m_Pointer);
                m_PointerStep = 0;
                m_PointerLast = m_Pointer.From;
                Output.WriteLine((m_Pointer.IsPress ? (m_Pointer.IsTouch ? "touch " : "press ") : "move ") + m_Pointer.From.x + "," + m_Pointer.From.y
                    + (m_Pointer.To.x != m_Pointer.From.x || m_Pointer.To.y != m_Pointer.From.y ? " to " + m_Pointer.To.x + "," + m_Pointer.To.y : ""));
                if (m_Pointer.IsPress)
                {
                    GUI.QueuedClicks.Add(m_Pointer.From);
                }
            }
            float progress = Math.Min(1f, m_PointerStep / Math.Max(1f, m_Pointer.Frames - 1));
            Vector2 point = new Vector2(m_Pointer.From.x + (m_Pointer.To.x - m_Pointer.From.x) * progress, m_Pointer.From.y + (m_Pointer.To.y - m_Pointer.From.y) * progress);
            // The engine's input is in screen space: y upwards.
            Vector2 screenPoint = new Vector2(point.x, Screen.height - point.y);
            bool isHeld = m_Pointer.IsPress && m_PointerStep < m_Pointer.Frames;
            // The mouse follows the touches too (the engine simulates the mouse with them).
            Input.mousePosition = screenPoint;
            if (isHeld && !m_Pointer.IsTouch)
            {
                Input.MouseButtonsHeld.Add(0);
            }
            else if (isHeld)
            {
                Input.Touches.Add(new Touch
                {
                    position = screenPoint,
                    deltaPosition = new Vector2(point.x - m_PointerLast.x, m_PointerLast.y - point.y),
                    phase = m_PointerStep == 0 ? TouchPhase.Began : TouchPhase.Moved
                });
            }
            m_PointerLast = point;
            m_PointerStep++;
            if (m_PointerStep > (m_Pointer.IsPress ? m_Pointer.Frames : 0))
            {
                m_Pointer = null;
            }
        }

        private void OnDrawn(Rect position, string text, bool isClickable)
        {
            if (isClickable)
            {
                m_ButtonsDrawn.Add(new KeyValuePair<Rect, string>(position, text));
            }
            if (!string.IsNullOrEmpty(text))
            {
                FollowScene();
                text = text.Replace("\n", " / ");
                Show(isClickable ? "  [" + text + "]" : "  " + text);
            }
        }

        /// <summary>Prints the current scene's class when it changes; texts are then shown again.</summary>
        private void FollowScene()
        {
            string sceneName = TScene.CurrentScene == null ? null : TScene.CurrentScene.GetType().Name;
            if (sceneName != m_SceneName)
            {
                m_SceneName = sceneName;
                m_Shown.Clear();
                Output.WriteLine("scene " + sceneName);
            }
        }

        /// <summary>Prints a line once per scene (lines that differ only in their numbers count as one).</summary>
        private void Show(string line)
        {
            if (m_Shown.Add(Regex.Replace(line, "[0-9]+", "#")))
            {
                Output.WriteLine(line);
            }
        }
    }
}
