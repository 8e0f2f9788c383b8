using System;
using System.Linq;
using GameServer;
using Host;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A solo game from the start, as the player runs it: the server stand-in and the host in
    /// process. Points tapped (GUI pixels of the 960x600 screen): campaign maps 22 (239,338) and
    /// 23 (480,268) on the campaign tab; a point of TSceneLoading outside the Tapjoy box (50,50).
    /// Map 22 (Data/Assets.json, map 1001) holds two goblins next to the avatar's start, which the
    /// avatar kills by itself; map 23 (map 1002) three orcs that kill the avatar.
    /// </summary>
    [Collection("Server")]
    public class GameTests
    {
        private static void Check(string methodName)
        {
            string failure = THostRun.InFreshContext(typeof(GameTests), methodName);
            Assert.True(failure == null, failure);
        }

        [Fact]
        public void CampaignMap_WonWhenTheEnemiesAreDead_TheServerRecordsIt()
        {
            Check(nameof(RunWon));
        }

        private static TPointer Tap(string scene, float x, float y, int frame)
        {
            return new TPointer { Scene = scene, From = new Vector2(x, y), To = new Vector2(x, y), IsPress = true, Frame = frame };
        }

        /// <summary>Start, the map icon at (x,y), "Start Map", a tap on the loading screen (0.3 s after the dialog closed).</summary>
        private static THost StartMap(float x, float y, string untilScene)
        {
            THost host = new THost { UntilScene = untilScene, MaxFrames = 3600, FramesAfterUntil = 30 };
            host.Clicks.Add(new TClick { Text = "Start" });
            host.Pointers.Add(Tap("TSceneCampaignMap", x, y, 10));
            host.Clicks.Add(new TClick { Text = "Start Map" });
            host.Pointers.Add(Tap("TSceneLoading", 50, 50, 30));
            bool isIntroClosed = false;
            host.OnFrame = frame =>
            {
                TSceneSolo solo = TScene.CurrentScene as TSceneSolo;
                if (!isIntroClosed && solo != null && solo.ModalStack.Count > 0)
                {
                    isIntroClosed = true;
                    host.Clicks.Add(new TClick { Text = "Close", Frame = frame + 20 });
                }
                if (frame % 120 == 0 && solo != null && solo.WorldSlave != null)
                {
                    var handler = (Player.Map.TStandaloneMapHandler)typeof(TSceneSolo).GetField("m_StandaloneMapHandler", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(solo);
                    host.Output.WriteLine("master t=" + (handler == null || handler.WorldMaster == null ? -1 : handler.WorldMaster.Scheduler.GameTimeInSeconds) + " paused " + solo.WorldSlave.Scheduler.IsPaused + " speed " + solo.WorldSlave.Scheduler.GameSpeed);
                    host.Output.WriteLine("t=" + solo.WorldSlave.Scheduler.GameTimeInSeconds + " " + string.Join(", ", solo.WorldSlave.UnitList.Select(u => u.UnitType.GetType().Name + "/" + u.People.Id + "@" + u.Position2D.X.ToString("F1") + "," + u.Position2D.Y.ToString("F1") + " pv" + (Common.Helper.THelperPV.HasPV(u) ? Common.Helper.THelperPV.GetPV(u, out _) : -1) + " " + (u.State == null ? "" : u.State.StateType.GetType().Name))));
                }
            };
            return host;
        }

        public static string RunWon()
        {
            THost host = StartMap(239, 338, "TSceneEndOfGame");
            return THostRun.Play(host, (server, h) => "debug");
        }
    }
}
