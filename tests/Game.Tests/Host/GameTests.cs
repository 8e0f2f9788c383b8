using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Common.Unit;
using GameServer;
using Host;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A solo game from the start, as the player runs it: the server stand-in and the host in
    /// process. Points tapped (GUI pixels of the 960x600 screen): campaign maps 22 (239,338) and 23
    /// (480,268) on the campaign tab; a point of TSceneLoading outside the Tapjoy box (50,50). Map 22
    /// (map 1001 of Data/Assets.json) holds two goblins of 2 life points out of the avatar's sight;
    /// map 23 (map 1002) three orcs next to the avatar's start, which kill it.
    /// </summary>
    [Collection("Server")]
    public class GameTests
    {
        [Fact]
        public void CampaignMap_WonByTheKnightsTaps_TheServerRecordsTheMapAndTheLevel_TheSheetSpendsItsSkillPoints()
        {
            THostRun.Check(typeof(GameTests), nameof(RunWon));
        }

        [Fact]
        public void CampaignMap_WonByTheArchersTaps_TheServerRecordsTheFinishedMap()
        {
            THostRun.Check(typeof(GameTests), nameof(RunWonArcher));
        }

        [Fact]
        public void CampaignMap_LostWhenTheAvatarDies_NothingIsFinished()
        {
            THostRun.Check(typeof(GameTests), nameof(RunLost));
        }

        [Fact]
        public void Survival_StartsTheArenaFromTheCampaignMap()
        {
            THostRun.Check(typeof(GameTests), nameof(RunSurvival));
        }

        /// <summary>
        /// The avatar's choice (chooseAvatar), the map icon at (x,y), "Start Map", a tap on the
        /// loading screen (0.3 s after the dialog closed), "Close" on the map's intro; then
        /// onSolo(scene, frame) each frame the world ticks.
        /// </summary>
        private static THost StartMap(Action<THost> chooseAvatar, float x, float y, string untilScene, Action<TSceneSolo, int> onSolo)
        {
            THost host = new THost { UntilScene = untilScene, MaxFrames = 3600, FramesAfterUntil = 30 };
            chooseAvatar(host);
            host.Pointers.Add(THostRun.Tap("TSceneCampaignMap", x, y, 10));
            host.Clicks.Add(new TClick { Text = "Start Map" });
            host.Pointers.Add(THostRun.Tap("TSceneLoading", 50, 50, 30));
            bool isIntroClosed = false;
            host.OnFrame = frame =>
            {
                TSceneSolo solo = TScene.CurrentScene as TSceneSolo;
                if (solo != null && !solo.IsLoading)
                {
                    if (!isIntroClosed && solo.ModalStack.Count > 0)
                    {
                        isIntroClosed = true;
                        host.Clicks.Add(new TClick { Text = "Close", Frame = frame + 20 });
                    }
                    onSolo(solo, frame);
                }
            };
            return host;
        }

        /// <summary>
        /// Plays map 22 by taps alone with the avatar that chooseAvatar chooses: every 40 frames a tap
        /// where the nearest live goblin is drawn; on the end screen "Back to Menu".
        /// </summary>
        private static THost PlayWonByTaps(Action<THost> chooseAvatar)
        {
            THost host = null;
            host = StartMap(chooseAvatar, 239, 338, "TSceneLoadingNoAd", (solo, frame) =>
            {
                TUnit avatar = solo.SelectionManager.SelectedUnitList.Count == 1 ? solo.SelectionManager.SelectedUnitList[0] : null;
                TUnit goblin = avatar == null ? null : solo.WorldSlave.UnitList.Where(u => u.People.Id == 3 && !u.Killed)
                    .OrderBy(u => Common.Helper.THelperGeom.Distance2D(u.Position2D, avatar.Position2D)).FirstOrDefault();
                if (frame % 40 == 0 && solo.ModalStack.Count == 0 && goblin != null)
                {
                    Common.Geom.TVector2D p = solo.View.ProjectionMatrix.Multiply(goblin.Position2D);
                    host.Pointers.Add(THostRun.Tap(null, (float)p.X, (float)p.Y + Screen.height * Canvas.TCanvasUnity.ProportionTopBar, frame));
                }
            });
            host.FramesAfterUntil = 240;
            host.OnFrame += frame =>
            {
                if (host.SceneName == "TSceneEndOfGame" && host.Clicks.Count == 0)
                {
                    host.Clicks.Add(new TClick { Text = "Back to Menu", Frame = frame + 30 });
                }
            };
            return host;
        }

        /// <summary>
        /// The Knight wins map 22 by taps (120 XP: level 7, four skill points besides the War Cry
        /// the campaign gives); back on the campaign map, its Skills tab, Details, then Fury 1 and
        /// 2, Toughness 1 and 2, each with Upgrade, and OK.
        /// </summary>
        public static string RunWon()
        {
            THost host = PlayWonByTaps(h => h.Clicks.Add(new TClick { Text = "Start" }));
            host.FramesAfterUntil = 900;
            bool isBack = false;
            host.OnFrame += frame =>
            {
                if (!isBack && host.SceneName == "TSceneCampaignMap" && host.Output.ToString().Contains("click [Back to Menu]") && !TScene.CurrentScene.IsLoading)
                {
                    isBack = true;
                    host.Clicks.Add(new TClick { Text = "Skills", Frame = frame + 30 });
                    host.Clicks.Add(new TClick { Text = "Details", Frame = frame + 60 });
                    float[] skills = { 600, 403, 600, 239, 440, 403, 440, 239 };
                    for (int i = 0; i < 4; i++)
                    {
                        host.Pointers.Add(THostRun.Tap(null, skills[2 * i], skills[2 * i + 1], frame + 120 + 60 * i));
                        host.Clicks.Add(new TClick { Text = "Upgrade", Frame = frame + 140 + 60 * i });
                    }
                    host.Pointers.Add(THostRun.Tap(null, 538, 526, frame + 420));
                }
            };
            return THostRun.Play(host, (server, h) =>
            {
                TServerAvatar avatar = server.State.Users.Single().Avatars.Single(a => a.IdCampaign == 2);
                TServerGame game = server.State.Games.Single();
                if (game.IdGameUserState != 2 || game.XP != 100 || avatar.XP != 120 || avatar.Level != 7 || !h.Output.ToString().Contains("Level 7, XP 21/30"))
                {
                    return "not won with the map's 100 XP and 10 a goblin, or not shown at level 7: game state " + game.IdGameUserState + ", XP " + game.XP + ", avatar XP " + avatar.XP;
                }
                if (avatar.Caracteristics.SkillValuesAlreadyIncreased(true) != 5)
                {
                    return "the four skill points of the levels gained were not spent on the server";
                }
                bool[] completed;
                if (!avatar.CompletedMaps.TryGetValue(22, out completed) || !completed[0] || !IsShownCompletedEasy(22))
                {
                    return "map 22 not completed in Easy, or not shown so";
                }
                return avatar.ExploredMaps.ContainsKey(22) ? null : "the explored zone of map 22 was not saved";
            });
        }

        /// <summary>Whether the campaign tab of the campaign map shown draws that map's icon with its Easy mark.</summary>
        private static bool IsShownCompletedEasy(int idCampaignMap)
        {
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            object tab = typeof(OutGameGUI.TSceneCampaignMap).GetField("m_CampaignTab", flags).GetValue(TScene.CurrentScene);
            IEnumerable<Controls.TButtonOpenModalStartMap> icons = ((IEnumerable<Controls.TControl>)typeof(Controls.TControlWithControlList).GetField("ControlList", flags).GetValue(tab)).OfType<Controls.TButtonOpenModalStartMap>();
            return icons.Select(icon => (Message.Avatar.TMsgStructCampaignMap)typeof(Controls.TButtonOpenModalStartMap).GetField("m_MsgStructCampaignMap", flags).GetValue(icon))
                .Any(map => map.IdCampaignMap == idCampaignMap && map.CompletedEasy);
        }

        public static string RunWonArcher()
        {
            THost host = PlayWonByTaps(h =>
            {
                h.Pointers.Add(THostRun.Tap("TSceneChooseAvatar", 274, 245, 10));
                h.Clicks.Add(new TClick { Text = "Try" });
            });
            return THostRun.Play(host, (server, h) =>
            {
                TServerAvatar archer = server.State.Users.Single().Avatars.Single(a => a.IdAvatarUnitType == 2);
                TServerGame game = server.State.Games.Single(g => g.IdAvatar == archer.Id);
                bool[] completed;
                return h.SceneName == "TSceneCampaignMap" && game.IdGameUserState == 2 && archer.CompletedMaps.TryGetValue(22, out completed) && completed[0] ? null
                    : "map 22 not won and done with the Archer: game state " + game.IdGameUserState + ", scene " + h.SceneName;
            });
        }

        /// <summary>
        /// A returning user whose Knight has a kill (the survival button shows only then): the
        /// survival button, "Let's Die!!!", the loading screen, the arena (SurvivalMap 1004).
        /// </summary>
        public static string RunSurvival()
        {
            THost host = new THost { UntilScene = "TSceneSolo", MaxFrames = 1800, FramesAfterUntil = 30 };
            host.Clicks.Add(new TClick { Text = "Start" });
            host.Clicks.Add(new TClick { Text = "Let's Die!!!" });
            host.Pointers.Add(THostRun.Tap("TSceneLoading", 50, 50, 30));
            bool isTapped = false;
            host.OnFrame = frame =>
            {
                if (!isTapped && host.SceneName == "TSceneCampaignMap" && !TScene.CurrentScene.IsLoading)
                {
                    isTapped = true;
                    Rect survival = InGameGUI.THelperRect.SubSquare2(InGameGUI.THelperRect.FullWindow, 0.335f + Controls.TButtonRankings.DecalNotKongregate(), 0.005f, 0.065f, 1f);
                    host.Pointers.Add(new TPointer { From = survival.center, To = survival.center, IsPress = true, Frame = frame + 30 });
                }
            };
            return THostRun.Play(host, (server, h) =>
            {
                TSceneSolo solo = TScene.CurrentScene as TSceneSolo;
                TServerGame game = server.State.Games.SingleOrDefault();
                return solo != null && solo.IsSurvival() && solo.IdMapVer == 1004 && game != null && game.IdMapVer == 1004 ? null : "the arena did not start";
            }, server =>
            {
                TServerUser user = server.State.CreateUser(SystemInfo.deviceUniqueIdentifier, 0);
                user.LastLoginDay = DateTime.UtcNow.Date;
                TServerAvatar avatar = server.State.CreateAvatar(user, 1, "Knight", 2);
                avatar.Equipment = Common.ODX.TODX.GetSingleton().Clone(server.Data.Lists.StartEquipment);
                avatar.Caracteristics = new Common.Avatar.TCaracteristics();
                avatar.Caracteristics.UnitKilledList = new Common.Generic.TList<Common.Avatar.TUnitKilledStatistics>();
                avatar.Caracteristics.UnitKilledList.Add(new Common.Avatar.TUnitKilledStatistics { IdUnitTypeAbsolute = 5102, MaxIdUnitTypeVer = 5102, Number = 1 });
            });
        }

        public static string RunLost()
        {
            THost host = StartMap(h => h.Clicks.Add(new TClick { Text = "Start" }), 480, 268, "TSceneEndOfGame", (solo, frame) => { });
            return THostRun.Play(host, (server, h) =>
            {
                TServerAvatar avatar = server.State.Users.Single().Avatars.Single(a => a.IdCampaign == 2);
                TServerGame game = server.State.Games.Single();
                return game.IdGameUserState == 3 && game.LengthInSeconds > 0 && avatar.XP == 0 && avatar.CompletedMaps.Count == 0 ? null
                    : "not lost: game state " + game.IdGameUserState + ", avatar XP " + avatar.XP;
            });
        }
    }
}
