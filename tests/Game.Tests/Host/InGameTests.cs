using Common.Avatar;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.Unit;
using Host;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The solo map as the player plays it: the server stand-in and the host in process, into
    /// TSceneSolo, then taps and keys at the avatar and on the in-game GUI.
    /// </summary>
    [Collection("Server")]
    public class InGameTests
    {
        /// <summary>The solo map's scene once its world ticks with the avatar selected; else null.</summary>
        private static TSceneSolo Solo()
        {
            TSceneSolo scene = TScene.CurrentScene as TSceneSolo;
            return scene != null && !scene.IsLoading && scene.WorldSlave != null && scene.SelectionManager.SelectedUnitList.Count == 1 ? scene : null;
        }

        /// <summary>Where a unit is drawn, in GUI space (as TInGameGUI places the target marker).</summary>
        private static Vector2 ScreenPoint(TSceneSolo scene, TUnit unit)
        {
            TVector2D p = scene.View.ProjectionMatrix.Multiply(unit.Position2D);
            return new Vector2((float)p.X, Screen.height * Canvas.TCanvasUnity.ProportionTopBar + (float)p.Y);
        }

        /// <summary>The host, with the clicks from the start to the solo map of the campaign's first map.</summary>
        private static THost HostToSoloMap()
        {
            THost host = new THost { UntilScene = "TSceneSolo", MaxFrames = 3000, FramesAfterUntil = 600 };
            host.Clicks.Add(new TClick { Text = "Start" });
            // The first map's icon on the campaign map, then its dialog's button.
            host.Pointers.Add(THostRun.Tap("TSceneCampaignMap", 239, 338, 30));
            host.Clicks.Add(new TClick { Scene = "TSceneCampaignMap", Frame = 30, Text = "Start Map" });
            // A touch on the loading screen starts the mission (not within 0.3 s of the closing of the map's dialog:
            // THelperGUI drops such clicks); the map's intro dialog is closed.
            host.Pointers.Add(THostRun.Tap("TSceneLoading", 100, 300, 30));
            host.Clicks.Add(new TClick { Scene = "TSceneSolo", Text = "Close" });
            return host;
        }

        [Fact]
        public void SoloMap_TapsOrderTheAvatarToAttackAndToMoveItsSightOpensTheFogAndTheMenuButtonOpensItsSheet()
        {
            THostRun.Check(typeof(InGameTests), nameof(RunTapsAndMenu));
        }

        /// <summary>
        /// Once the map ticks and the camera follows the avatar (1 s later): a tap on the ground
        /// where the nearest enemy stands (out of sight: a move), a tap on that enemy once it is
        /// in sight (an attack), a tap on the ground 240 pixels left of the avatar, then a tap on
        /// the menu and equipment button (bottom centre).
        /// </summary>
        public static string RunTapsAndMenu()
        {
            THost host = HostToSoloMap();
            int startFrame = -1;
            int attackFrame = -1;
            int moveFrame = -1;
            TVector2D start = TVector2D.Zero;
            TVector2D moved = TVector2D.Zero;
            TUnit goblin = null;
            TUnit target = null;
            host.OnFrame = frame =>
            {
                TSceneSolo scene = Solo();
                if (scene == null)
                {
                    return;
                }
                TUnit avatar = scene.SelectionManager.SelectedUnitList[0];
                if (startFrame < 0)
                {
                    startFrame = frame;
                }
                else if (frame == startFrame + 60)
                {
                    foreach (TUnit unit in scene.WorldSlave.UnitList)
                    {
                        if (unit.People.Id != scene.PlayerPeopleId && unit.UnitType.IsShootable && (goblin == null || THelperGeom.Distance2D(unit.Position2D, avatar.Position2D) < THelperGeom.Distance2D(goblin.Position2D, avatar.Position2D)))
                        {
                            goblin = unit;
                        }
                    }
                    Vector2 point = ScreenPoint(scene, goblin);
                    host.Pointers.Add(new TPointer { Frame = frame + 1, From = point, To = point, IsPress = true });
                }
                else if (goblin != null && attackFrame < 0 && host.Pointers.Count == 0 && goblin.UnitClientData.IsVisibleForPlayer(true))
                {
                    attackFrame = frame;
                    Vector2 point = ScreenPoint(scene, goblin);
                    host.Pointers.Add(new TPointer { Frame = frame + 1, From = point, To = point, IsPress = true });
                }
                else if (attackFrame >= 0 && frame == attackFrame + 10)
                {
                    TOrderWithUnit order = avatar.FirstOrder as TOrderWithUnit;
                    target = order == null ? null : order.UnitValue;
                    moveFrame = frame;
                    start = avatar.Position2D;
                    Vector2 point = ScreenPoint(scene, avatar);
                    host.Pointers.Add(new TPointer { Frame = frame + 1, From = new Vector2(point.x - 240, point.y), To = new Vector2(point.x - 240, point.y), IsPress = true });
                }
                else if (moveFrame >= 0 && frame == moveFrame + 150)
                {
                    moved = avatar.Position2D;
                    host.Pointers.Add(new TPointer { Frame = frame + 1, From = new Vector2(Screen.width / 2, Screen.height * 0.93f), To = new Vector2(Screen.width / 2, Screen.height * 0.93f), IsPress = true });
                }
            };
            return THostRun.Play(host, (server, _) =>
            {
                TSceneSolo scene = TScene.CurrentScene as TSceneSolo;
                if (scene == null || startFrame < 0 || goblin == null)
                {
                    return "the solo map did not tick with its avatar selected and a goblin";
                }
                if (target != goblin)
                {
                    return "the tap on the goblin did not order the avatar to attack it";
                }
                if (moved.X > start.X - 2)
                {
                    return "the avatar did not go where the tap was: " + start.ToDisplayableString() + " -> " + moved.ToDisplayableString();
                }
                TUnit avatar = scene.SelectionManager.SelectedUnitList[0];
                if (scene.FogOfWarManager == null || !scene.FogOfWarManager.IsPositionVisible(avatar.Position2D) || scene.FogOfWarManager.IsPositionVisible(scene.WorldSlave.Size.Multiply(0.99)) && scene.FogOfWarManager.IsPositionVisible(new TVector2D(0.01, 0.01)))
                {
                    return "the fog of war is not open around the avatar only";
                }
                if (scene.ModalStack.Count != 1 || !host.Output.ToString().Contains("Minimap"))
                {
                    return "the menu button did not open the avatar's sheet";
                }
                return null;
            });
        }

        [Fact]
        public void SoloMap_ForADevUserShiftMinusHurtsTheAvatarTheLifeFlaskHealsItTheSkillButtonCastsItAndTheDebugPanelShowsTheWorld()
        {
            THostRun.Check(typeof(InGameTests), nameof(RunDevUser));
        }

        /// <summary>
        /// A developer user (IsDev) with a life flask in a new avatar's bag (the arcade campaign gives
        /// the Knight the first level of its first skill, War Cry): once the map ticks, the pointer
        /// on the avatar and Shift+Minus (TCheatCode: half its life off), a tap on the life flask's
        /// button (bottom left), a tap on the skill button (bottom right), then Space (the menu
        /// button's key), which opens a modal, so the GUI manager draws the debug panel: "Debug",
        /// then its "World" section.
        /// </summary>
        public static string RunDevUser()
        {
            THost host = HostToSoloMap();
            int startFrame = -1;
            int hurt = -1;
            int healed = -1;
            bool isCasting = false;
            host.OnFrame = frame =>
            {
                TSceneSolo scene = Solo();
                if (scene != null && startFrame < 0)
                {
                    startFrame = frame;
                }
                if (scene != null && frame == startFrame + 60)
                {
                    Vector2 point = ScreenPoint(scene, scene.SelectionManager.SelectedUnitList[0]);
                    host.Pointers.Add(new TPointer { Frame = frame + 1, From = point, To = point });
                    host.Keys.Add(new TKeyPress { Frame = frame + 5, Keys = new[] { KeyCode.LeftShift, KeyCode.Minus } });
                    host.OnFrame += later =>
                    {
                        if (later == frame + 60)
                        {
                            hurt = THelperPV.GetPV(scene.SelectionManager.SelectedUnitList[0]);
                        }
                        if (later == frame + 90)
                        {
                            healed = THelperPV.GetPV(scene.SelectionManager.SelectedUnitList[0]);
                        }
                        if (later == frame + 120)
                        {
                            TUnit avatar = scene.SelectionManager.SelectedUnitList[0];
                            TList<TSkill> skills = avatar.UnitType.SkillListOrNull(avatar, false);
                            isCasting = skills != null && skills.Count == 1 && skills[0].StateOfUnit.IsRunning(skills[0], avatar, out _);
                        }
                    };
                    Vector2 flask = new Vector2(Screen.height * 0.07f, Screen.height * 0.93f);
                    host.Pointers.Add(new TPointer { Frame = frame + 61, From = flask, To = flask, IsPress = true });
                    Vector2 skill = new Vector2(Screen.width - Screen.height * 0.07f, Screen.height * 0.93f);
                    host.Pointers.Add(new TPointer { Frame = frame + 91, From = skill, To = skill, IsPress = true });
                    host.Keys.Add(new TKeyPress { Frame = frame + 150, Keys = new[] { KeyCode.Space } });
                    host.Clicks.Add(new TClick { Frame = frame + 180, Text = "Debug" });
                    host.Clicks.Add(new TClick { Frame = frame + 210, Text = "World" });
                }
            };
            return THostRun.Play(host, (server, _) =>
            {
                TSceneSolo scene = TScene.CurrentScene as TSceneSolo;
                if (scene == null || startFrame < 0)
                {
                    return "the solo map did not tick with its avatar selected";
                }
                TUnit avatar = scene.SelectionManager.SelectedUnitList[0];
                if (hurt < 0 || hurt > THelperPV.GetPVMax(avatar) - THelperPV.GetPVMax(avatar) / 2)
                {
                    return "Shift+Minus did not take half of the avatar's life: " + hurt + "/" + THelperPV.GetPVMax(avatar);
                }
                if (healed < hurt + THelperPV.GetPVMax(avatar) / 3 || THelperAvatar.GetEquipment(avatar).CurrentBag().Exists(item => item.ArtifactInstance.IdArtifact == TArtifactConst.LIFE_FLASK))
                {
                    return "the life flask's button did not heal the avatar with the flask: " + hurt + " -> " + healed;
                }
                if (host.Output.ToString().Contains("exception in"))
                {
                    return "an exception was logged";
                }
                if (!isCasting)
                {
                    return "the skill button did not make the avatar cast War Cry";
                }
                if (!host.Output.ToString().Contains("GameSpeed"))
                {
                    return "the debug panel did not show the world";
                }
                return null;
            }, server =>
            {
                server.IsDevUser = true;
                server.Data.Lists.StartEquipment.Bag.Add(new TEquipmentItem { Quantity = 1, ArtifactInstance = new TArtifactInstance { IdArtifact = TArtifactConst.LIFE_FLASK } });
            });
        }
    }
}
