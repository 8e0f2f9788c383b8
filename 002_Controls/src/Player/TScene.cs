/*
 * Keeps a static stack of scenes in which only the top one is shown, and gives the scene being
 * updated its per-frame update and GUI passes. PushScene, PopScene and ReplaceCurrentScene hide
 * the old top scene and show the new one. They also reset touch input state and may reload the
 * Unity level when the cursor setting or a special level differs. Dispatch_IFN lets other threads
 * queue actions, and OnUpdate runs them before counting the frame and calling the subclass update.
 * DrawControls draws the plain controls first and then the modal stack, with only the top modal
 * left enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Client.Service;
using Client.View;
using Common.Geom;
using Common.Protocol;
using Common.RealTime;
using Common.Server;
using Common.Unit;
using Common.World;
using Canvas;
using Client.Protocol;
using UnitTemplate;
using Common;
using Common.Generic;
using UnityEngine;
using Common.Avatar;
using Controls;
using Message.Action;
using Message.Directory;

namespace Player
{
    public abstract class TScene : TSuper
    {
        /// <summary>
        /// Thread-static, so only a thread that has constructed a scene sees true; every other
        /// thread reads the default false, and Dispatch_IFN queues its actions.
        /// </summary>
        [ThreadStatic]
        internal static bool IsMainThread;

        /// <summary>
        /// m_Frame counts OnUpdate calls. m_LastSecond and m_LastSecondFrame record where the
        /// current wall-clock second began, so m_FrameRate can hold the number of frames counted in
        /// the previous second.
        /// </summary>
        int m_Frame;
        int m_FrameRate;
        int m_LastSecond;
        int m_LastSecondFrame;

        public TScene()
        {
            // Marks the constructing thread as the main thread for Dispatch_IFN.
            IsMainThread = true;
            this.ControlList = new TList<TControl>();
            this.ControlList2 = new TList<TControl>();
            this.OnUpdateList = new TList<IOnUpdate>();
            this.OnGUIList = new TList<IOnGUI>();
            this.ModalStack = new TList<TModal>();
        }

        /// <summary>
        /// m_SceneStack is shared by all scenes. m_DispatcherQueue is filled from any thread and
        /// drained in OnUpdate, so every access to it takes a lock on the queue itself.
        /// </summary>
        private static TList<TScene> m_SceneStack = new TList<TScene>();
        private static TQueue<Action> m_DispatcherQueue = new TQueue<Action>();

        #region Stack
        public static TScene CurrentScene
        {
            get
            {
                // Top of the stack, or null when the stack is empty.
                return m_SceneStack.Count > 0 ? m_SceneStack[m_SceneStack.Count - 1] : null;
            }
        }
        public abstract bool IsLoading { get; }
        public static void PushScene(TScene scene)
        {
            // The outgoing scene's cursor setting, and whether it used a special level, are read
            // before it is hidden; they decide below whether the Unity level must be reloaded.
            bool oldIsShowCursor = false;
            bool specialSceneNameOrNull = false;
            if (m_SceneStack.Count > 0)
            {
                oldIsShowCursor = CurrentScene.ShowCursor;
                specialSceneNameOrNull = CurrentScene.SpecialSceneNameOrNull != null;
                CurrentScene.Hide();
            }

            m_SceneStack.Add(scene);
            CurrentScene.Show();

            InGameGUI.THelperGUI.ResetDateStartMouseOrTouchDown();
            InGameGUI.THelperGUI.SetFreezeTouch0ForJoystick(false);

            // A special level name on the new scene always wins. Otherwise "scenePlayerSolo" is
            // reloaded when the cursor setting changed or when the previous scene had its own
            // level; for example, pushing a ShowCursor=true scene over a ShowCursor=false one
            // reloads it.
            if (CurrentScene.SpecialSceneNameOrNull != null)
            {
                Application.LoadLevel(CurrentScene.SpecialSceneNameOrNull);
            }
            else if (CurrentScene.ShowCursor != oldIsShowCursor || specialSceneNameOrNull)
            {
                Application.LoadLevel("scenePlayerSolo");
            }
        }
        public static TScene PopScene()
        {
            // The top scene is removed first and is returned to the caller after it has been
            // hidden.
            TScene scene = m_SceneStack.RemoveLastAndReturnIt();
            bool oldIsShowCursor = scene.ShowCursor;
            bool specialSceneNameOrNull = scene.SpecialSceneNameOrNull != null;

            scene.Hide();

            InGameGUI.THelperGUI.ResetDateStartMouseOrTouchDown();
            InGameGUI.THelperGUI.SetFreezeTouch0ForJoystick(false);

            // When the stack becomes empty, no scene is shown and no level is loaded. Unlike
            // PushScene, the revealed scene's special level is not loaded here; only the shared
            // level is reloaded on a cursor change or when leaving a special-level scene.
            if (CurrentScene != null)
            {
                CurrentScene.Show();
                if (CurrentScene.ShowCursor != oldIsShowCursor || specialSceneNameOrNull)
                {
                    Application.LoadLevel("scenePlayerSolo");
                }
            }
            return scene;
        }
        public static TScene ReplaceCurrentScene(TScene scene)
        {
            // Swaps the top scene without showing the one underneath, so the stack depth stays the
            // same; the new scene is returned.
            TScene scn = m_SceneStack.RemoveLastAndReturnIt();
            bool oldIsShowCursor = scn.ShowCursor;
            bool specialSceneNameOrNull = scn.SpecialSceneNameOrNull != null;

            scn.Hide();

            m_SceneStack.Add(scene);
            CurrentScene.Show();

            InGameGUI.THelperGUI.ResetDateStartMouseOrTouchDown();
            InGameGUI.THelperGUI.SetFreezeTouch0ForJoystick(false);

            if (CurrentScene.SpecialSceneNameOrNull != null)
            {
                Application.LoadLevel(CurrentScene.SpecialSceneNameOrNull);
            }
            else if (CurrentScene.ShowCursor != oldIsShowCursor || specialSceneNameOrNull)
            {
                Application.LoadLevel("scenePlayerSolo");
            }
            return scene;
        }
        /// <summary>
        /// Runs the action at once on the main thread unless forceAsyncIfMainThread is set.
        /// Otherwise it enqueues the action for the next OnUpdate, so passing true on the main
        /// thread defers the action by one frame.
        /// </summary>
        public static void Dispatch_IFN(bool forceAsyncIfMainThread, Action action)
        {
            if (IsMainThread && !forceAsyncIfMainThread)
            {
                action.Invoke();
            }
            else
            {
                lock (m_DispatcherQueue)
                {
                    m_DispatcherQueue.Enqueue(action);
                }
            }
        }
        #endregion

        #region Common
        public int Frame
        {
            get
            {
                return m_Frame;
            }
        }
        public int FrameRate
        {
            get
            {
                return m_FrameRate;
            }
        }

        public virtual bool AddGiftiz { get { return false; } }

        #endregion

        private void Show()
        {
            // Show reads CurrentScene, so callers put the scene on the stack before calling it. It
            // logs the stack, records a page-load action named after the scene type, then calls
            // the subclass hook.
            global::Loader.TLoaderSingleton.GetSingleton().Logger.Log(Common.Helper.eLogLevel.eDebug, delegate()
            {
                return "CurrentScene is " + CurrentScene.GetType().Name + ", Stack has " + m_SceneStack.Count + " elements";
            });

            TStorageSingleton.GetSingleton().OutGameActionList.AddAction(new TOutGameActionLoadPage(CurrentScene.GetType().Name));
            this.OnShow();
        }
        public abstract void OnShow(); // Show the scene => Playing music...

        private void Hide()
        {
            this.OnHide();
        }
        public virtual string SpecialSceneNameOrNull { get { return null; } } // We want to display another scene without transition

        public virtual void OnHide() // Hide the scene
        {
            // Dropping the controls means a scene that is shown again starts with an empty control
            // list.
            this.ControlList.Clear();        
        }

        #region Controls
        public abstract bool ShowCursor { get; }

        public bool IsGUIDisabled;
        protected TList<TControl> ControlList;
        protected TList<TControl> ControlList2;
        public TList<TModal> ModalStack;

        public void ClearControls()
        {
            this.ControlList.Clear();
        }
        public void AddControl(TControl control)
        {
            // The control is notified only after the list has changed; RemoveControl follows the
            // same order.
            this.ControlList.Add(control);
            control.OnAdd();
        }
        public void RemoveControl(TControl control)
        {
            this.ControlList.Remove(control);
            control.OnRemove();
        }

        public void PushModal(TModal modal)
        {
            // The previous top modal is told it lost top status before the new modal is added and
            // told it gained it. The opening is recorded as a popup action.
            if (this.ModalStack.Count > 0) this.ModalStack[this.ModalStack.Count - 1].OnIsTopChange(false);
            this.ModalStack.Add(modal);
            this.ModalStack[this.ModalStack.Count - 1].OnIsTopChange(true);
            TStorageSingleton.GetSingleton().OutGameActionList.AddAction(new TOutGameActionPopup("Popup " + modal.Name));
        }
        public void PopModal(TModal modal)
        {
            // Pops whatever modal is currently on top and records its close. It closes the modal,
            // then promotes the one below to top, and stores the time of this pop in the GUI
            // helper.
            TModal modalToPop = this.ModalStack.RemoveLastAndReturnIt();
            TStorageSingleton.GetSingleton().OutGameActionList.AddAction(new TOutGameActionPopup("Close " + modalToPop.Name));
            modalToPop.OnClose();
            modalToPop.OnIsTopChange(false);
            if (this.ModalStack.Count > 0) this.ModalStack[this.ModalStack.Count - 1].OnIsTopChange(true);
            InGameGUI.THelperGUI.m_DateUtcLastPopModal = DateTime.UtcNow;
        }
        #endregion

        public readonly TList<IOnUpdate> OnUpdateList;

        public void OnUpdate(Camera camera, double scale) // => MonoBehaviour.Update()
        {
            // Drains every queued action before the frame work. The lock is released before each
            // action runs, and actions queued while draining are run in this same loop.
            while (true)
            {
                Action action;
                lock (m_DispatcherQueue)
                {
                    if (m_DispatcherQueue.Count == 0) break;
                    action = m_DispatcherQueue.Dequeue();
                }
                action();
            }

            m_Frame++;

            // For example, if the UTC second changes while m_Frame is 1060 and m_LastSecondFrame
            // was 1000, FrameRate becomes 60 and the new second starts counting from 1060.
            if (m_LastSecond != DateTime.UtcNow.Second)
            {
                m_LastSecond = DateTime.UtcNow.Second;
                m_FrameRate = m_Frame - m_LastSecondFrame;
                m_LastSecondFrame = m_Frame;
            }

            this.DoOnUpdate(camera, scale);
        }

        public virtual void DoOnUpdate(Camera camera, double scale)
        {
            TPerf.Start("MainScript: Update(): All IOnUpdate.OnUpdate()");
            if (OnUpdateList.Count > 0)
            {
                // Iterates a copy, so updaters added or removed during an OnUpdate call do not
                // shift this pass.
                TList<IOnUpdate> list = new TList<IOnUpdate>();
                list.AddRange(this.OnUpdateList);
                for (int i = 0; i < list.Count; i++)
                {
                    IOnUpdate update = list[i];
                    update.OnUpdate();
                }
            }
            TPerf.Stop("MainScript: Update(): All IOnUpdate.OnUpdate()");
        }

        public readonly TList<IOnGUI> OnGUIList;

        

        public virtual string GetDebug()
        {
            return null;
        }

        protected void DrawControls(bool isDisabled)
        {
            // With any modal open, or the GUI disabled by the field or the argument, the plain
            // controls are drawn disabled.
            if (this.ModalStack.Count > 0 || this.IsGUIDisabled || isDisabled) InGameGUI.THelperGUI.SetIsEnabled(false);

            if (this.ControlList.Count > 0)
            {
                // ControlList2 is a reused buffer. Controls are copied into it so that one of them
                // may add or remove controls from DoOnGUI without changing this pass, and it is
                // cleared afterwards.
                this.ControlList2.AddRange(this.ControlList);
                for (int i = 0; i < this.ControlList2.Count; i++)
                {
                    TControl control = this.ControlList2[i];
                    control.DoOnGUI();
                }
                this.ControlList2.Clear();
            }

            if (this.ModalStack.Count > 0)
            {
                InGameGUI.THelperGUI.SetIsEnabled(!this.IsGUIDisabled && !isDisabled); // Immediatly enable the GUI

                // Each modal below the top one is drawn disabled, and enabling is restored after
                // it, so only the last modal pushed takes input.
                for (int i = 0; i < this.ModalStack.Count; i++)
                {
                    if (i != this.ModalStack.Count - 1) InGameGUI.THelperGUI.SetIsEnabled(false);
                    this.ModalStack[i].DoOnGUI();
                    if (i != this.ModalStack.Count - 1) InGameGUI.THelperGUI.SetIsEnabled(!this.IsGUIDisabled && !isDisabled);
                }
            }
        }

        public void OnGUI() // => MonoBehaviour.OnGUI()
        {
            // The registered IOnGUI handlers run before the subclass's DoOnGUI.
            if (this.OnGUIList.Count > 0)
            {
                for (int i = 0; i < this.OnGUIList.Count; i++)
                {
                    IOnGUI gui = this.OnGUIList[i];
                    gui.OnGUI();
                }
            }

            this.DoOnGUI();
        }
        public virtual void DoOnGUI()
        {
        }
    }
}
