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
    /// <summary>A click on the button showing Text, made from frame Frame on (as soon as that button is drawn).</summary>
    public class TClick
    {
        public int Frame;
        public string Text;
    }

    /// <summary>
    /// The player: levels, scripts and frames. It prints each scene the game shows and, once per
    /// scene, each text the GUI draws (buttons in brackets).
    /// </summary>
    public class THost
    {
        public readonly List<TClick> Clicks = new List<TClick>();
        public string UntilScene;
        public int MaxFrames = 3000;
        public TextWriter Output = Console.Out;

        private readonly List<MonoBehaviour> m_Behaviours = new List<MonoBehaviour>();
        private readonly HashSet<MonoBehaviour> m_Started = new HashSet<MonoBehaviour>();
        private readonly HashSet<string> m_Shown = new HashSet<string>();
        private List<KeyValuePair<Rect, string>> m_Buttons = new List<KeyValuePair<Rect, string>>();
        private List<KeyValuePair<Rect, string>> m_ButtonsDrawn = new List<KeyValuePair<Rect, string>>();
        private string m_SceneName;

        /// <summary>The class of the scene shown last (null before the first).</summary>
        public string SceneName
        {
            get { return m_SceneName; }
        }

        /// <summary>
        /// Plays up to MaxFrames frames at 60 a second, or 3 seconds more once UntilScene shows (so
        /// that its texts print); true if UntilScene was reached.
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
                if (!isReached && UntilScene != null && m_SceneName == UntilScene)
                {
                    isReached = true;
                    lastFrame = frame + 180;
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
            foreach (TClick click in Clicks.FindAll(click => click.Frame <= frame))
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
