using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Common.Avatar;
using Common.Generic;
using Controls;
using GameServer;
using InGameGUI;
using Message.Avatar;
using Message.Ressource;
using Message.User;
using Player;
using Player.Avatar;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The scene stack, a button taking a queued click, the GUI layout rule its callers rely on,
    /// the casino tab's spin, the death effect of a unit type without a template and the image
    /// group downloads.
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

        [Fact]
        public void DeathFX_OfADescriptorLeftWithoutItsUnitType_IsNone()
        {
            // As TLoaderSingleton attaches the projectile's and the cadaver's descriptors: without
            // Init, so without a unit type; a projectile that dies naturally asks it for its effect.
            Assert.Equal(0, new GraphicDescriptor.TGraphicDescriptorProjectile().GetDeathFX());
            Assert.Equal(0, new GraphicDescriptor.TGraphicDescriptorCadaver().GetDeathFX());
        }

        [Fact]
        public void CasinoTab_SpinPressedBeforeTheLineTableArrives_SpinsOnceItArrivesAndShowsTheWin()
        {
            THostRun.Check(typeof(ControlsTests), nameof(RunCasinoSpinBeforeLineTable));
        }

        /// <summary>
        /// In a fresh context: the casino tab of an avatar with 10 gold, the 5 gold stake tapped,
        /// then Spin, before the server's line table has come; a few frames; then the table and
        /// the spin's result (three of a kind, ratio 5). 1.5 s after Spin the reels settle on it.
        /// </summary>
        public static string RunCasinoSpinBeforeLineTable()
        {
            Common.ODX.TODX odx = TGameODX.Get();
            Loader.TLoaderSingleton.BASE_URL_RECEIVED = "http://localhost:1";
            TServerData data = TServerData.Load(odx, Path.Combine(AppContext.BaseDirectory, "Data"));
            TConst.Init(data.Const);
            var loader = Loader.TLoaderSingleton.GetSingleton().RessourceLoader;
            loader.LoadI18NLangageDico("EN", 0, delegate { });
            Message.I18N.TMessageI18NDico dico = new Message.I18N.TMessageI18NDico();
            dico.ListOfAllLanguages = new TList<Message.I18N.TI18NDico> { new Message.I18N.TI18NDico { IdLangage = data.Texts.IdLangage, List = data.Texts.List } };
            loader.RegisterI18NDico(dico);
            loader.CurrentLangageId = data.Texts.IdLangage;
            Canvas.TSoundEngineUnity.USE_OUTGAME_BUTTON_SOUND = false;
            List<string> texts = new List<string>();
            GUI.Drawn = (rect, text, isClickable) => texts.Add(text);

            TAvatar avatar = new TAvatar(0, "Knight", DateTime.UtcNow, 1, 0, null);
            avatar.Equipment = new TEquipmentOneWeapon();
            avatar.Equipment.Gold = 10;
            avatar.Equipment.Bag = new TList<TEquipmentItem>();
            Rect tabRect = new Rect(0, 0, 960, 600);
            TCasinoTab tab = new TCasinoTab(tabRect, new TAvatarContainer(avatar));
            tab.OnShow();
            tab.DoOnGUI();

            Rect stakeRect = THelperRect.SubRect(THelperRect.SubRect(tabRect, 0, .1f, .4f, .8f), 0, 0, .49f, .24f);
            GUI.QueuedClicks.Add(stakeRect.center);
            tab.DoOnGUI();
            GUI.QueuedClicks.Add(THelperRect.SubRect(tabRect, .8f, .65f, .2f, .1f).center);
            tab.DoOnGUI();
            GUI.QueuedClicks.Clear();
            for (int i = 0; i < 3; i++)
            {
                tab.DoOnGUI();
            }

            TMsgStructCasinoLine line = new TMsgStructCasinoLine { Id = 7, Icon = 700, PairWin = 2, TripletWin = 5 };
            tab.OnMessageReceived(new TMessageGetCasino { LineList = new TList<TMsgStructCasinoLine> { line } });
            TEquipment equipment = new TEquipmentOneWeapon();
            equipment.Gold = 30;
            equipment.Bag = new TList<TEquipmentItem>();
            tab.OnMessageReceived(new TMessagePlayCasino { IdX = 7, IdY = 7, IdZ = 7, WinRatio = 5, Amount = 5, Equipment = equipment });
            Thread.Sleep(1600);
            texts.Clear();
            tab.DoOnGUI();
            GUI.Drawn = null;
            return texts.Exists(text => text.Contains("You Win")) ? null : "the spin did not end on its win: " + string.Join(" | ", texts);
        }

        [Fact]
        public void ImageLoader_ThreeGroupDownloadsFail_TheFourthGroupIsStillAsked()
        {
            THostRun.Check(typeof(ControlsTests), nameof(RunFourGroupDownloadsOnAFailingServer));
        }

        /// <summary>
        /// In a fresh context: four one-image groups sent to a server that answers every request
        /// with an error, then frames (OnUpdate) until the server has been asked for all four.
        /// </summary>
        public static string RunFourGroupDownloadsOnAFailingServer()
        {
            TcpListener freePort = new TcpListener(IPAddress.Loopback, 0);
            freePort.Start();
            int port = ((IPEndPoint)freePort.LocalEndpoint).Port;
            freePort.Stop();
            HttpListener server = new HttpListener();
            server.Prefixes.Add("http://localhost:" + port + "/");
            server.Start();
            int groupsAsked = 0;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = server.GetContext();
                        if (context.Request.Url.Query.Contains("type=imgs"))
                        {
                            Interlocked.Increment(ref groupsAsked);
                        }
                        context.Response.StatusCode = 500;
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();

            TGameODX.Get();
            Loader.TLoaderSingleton.BASE_URL_RECEIVED = "http://localhost:" + port;
            Loader.TImageLoaderUnity loader = new Loader.TImageLoaderUnity();
            for (int id = 1; id <= 4; id++)
            {
                loader.AddList_IFN(new TList<int> { id }, 64);
                loader.SendRandomGroupLoad_IFP();
            }
            MethodInfo onUpdate = typeof(Loader.TImageLoaderUnity).GetMethod("OnUpdate", BindingFlags.NonPublic | BindingFlags.Instance);
            for (int frame = 0; frame < 200 && groupsAsked < 4; frame++)
            {
                onUpdate.Invoke(loader, null);
                Thread.Sleep(10);
            }
            server.Close();
            return groupsAsked == 4 ? null : "the server was asked for " + groupsAsked + " of the 4 groups";
        }
    }
}
