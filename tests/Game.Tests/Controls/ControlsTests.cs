using System.Collections.Generic;
using Controls;
using InGameGUI;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The scene stack, a button taking a queued click, and the GUI layout rule its callers rely on.
    /// </summary>
    public class ControlsTests
    {
        /// <summary>A scene that notes what the stack asks of it.</summary>
        private class TNotedScene : TScene
        {
            public readonly List<string> Calls = new List<string>();

            public override bool IsLoading { get { return false; } }

            public override bool ShowCursor { get { return true; } }

            public override void OnShow() { Calls.Add("show"); }

            public override void OnHide() { base.OnHide(); Calls.Add("hide"); }

            public override void DoOnUpdate(Camera camera, double scale) { Calls.Add("update"); }

            public override void DoOnGUI() { Calls.Add("gui"); }
        }

        /// <summary>
        /// What SPageStart.Start sets up before the first scene, with a server address that
        /// answers nothing.
        /// </summary>
        private static void StartProgram()
        {
            TGameODX.Get();
            Loader.TLoaderSingleton.BASE_URL_RECEIVED = "http://localhost:1";
        }

        private static void Frame()
        {
            TScene.CurrentScene.OnUpdate(null, 1);
            TScene.CurrentScene.OnGUI();
        }

        [Fact]
        public void SceneStack_TheTopSceneIsShownAndGetsTheFrames()
        {
            StartProgram();
            TNotedScene first = new TNotedScene();
            TNotedScene second = new TNotedScene();
            TNotedScene third = new TNotedScene();

            TScene.PushScene(first);
            TScene.PushScene(second);
            Frame();
            TScene.ReplaceCurrentScene(third);
            Frame();
            Assert.Same(third, TScene.PopScene());
            Frame();

            Assert.Equal(new[] { "show", "hide", "show", "update", "gui" }, first.Calls);
            Assert.Equal(new[] { "show", "update", "gui", "hide" }, second.Calls);
            Assert.Equal(new[] { "show", "update", "gui", "hide" }, third.Calls);
            Assert.Same(first, TScene.CurrentScene);
            TScene.PopScene();
        }

        [Fact]
        public void Button_ReportsOnlyAClickQueuedOnItsRectangle()
        {
            Canvas.TSoundEngineUnity.USE_OUTGAME_BUTTON_SOUND = false;
            int clicks = 0;
            TButton button = new TButton(new Rect(100, 100, 200, 50), "OK", () => clicks++);

            GUI.QueuedClicks.Add(new Vector2(99, 120));
            button.DoOnGUI();
            Assert.Equal(0, clicks);

            GUI.QueuedClicks.Add(new Vector2(150, 120));
            button.DoOnGUI();
            Assert.Equal(1, clicks);
            GUI.QueuedClicks.Clear();
        }

        [Fact]
        public void GridRect_AColumnSizedForTheButtonsGivesEachOneButtonHeight()
        {
            // As the vertical tab viewer lays its tabs out: 3 buttons and two gaps of 1% of the
            // screen height make the column; each cell is then one button high, under the last gap.
            Screen.SetResolution(1000, 500, true);
            Rect column = new Rect(10, 20, THelperRect.ButtonWidth, 3 * THelperRect.ButtonHeight + 2 * 0.01f * Screen.height);

            Rect third = THelperRect.GridRect(column, 1, 3, 0.01f, 0, 2);

            Assert.Equal(new Rect(10, 20 + 2 * (THelperRect.ButtonHeight + 5), THelperRect.ButtonWidth, THelperRect.ButtonHeight), third);
        }
    }
}
