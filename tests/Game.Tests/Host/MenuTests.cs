/*
 * Drives the choose-avatar menu from end to end. Each [Fact] hands one public static Run method,
 * by name, to THostRun.Check. Each Run method builds a THost with the scene to wait for and its
 * queued taps and text clicks, then calls THostRun.Play with a checker that reads the server state
 * and the host's output text; the checker returns null on success or a failure message. Some runs
 * also pass a setup lambda that seeds the server first, such as the starting diamonds or a
 * returning user with a played Knight. ClickWhenAsked and RunTry hook host.OnFrame so that a
 * dialog is answered only after its text appears in the output.
 */
using System;
using System.Linq;
using Common.Avatar;
using Common.Generic;
using GameServer;
using Host;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The main menu's jobs as the player runs them: the server stand-in and the host in process.
    /// Points tapped (GUI pixels of the 960x600 screen): the French flag, rightmost of the flags
    /// at the top right (926,27); the Archer, second of the avatar grid (274,245); the campaign
    /// map's close icon (40,34); campaign maps 22 (239,338) and 23 (480,268) (their X,Y of
    /// Campaign.json on the campaign tab).
    /// </summary>
    [Collection("Server")]
    public class MenuTests
    {
        [Fact]
        public void LanguageFlag_SavesTheLanguageAndTranslatesTheMenu()
        {
            THostRun.Check(typeof(MenuTests), nameof(RunLanguage));
        }

        [Fact]
        public void FreeAvatar_StartCreatesItAndOpensTheCampaign_ItIsListedBackInTheMenu()
        {
            THostRun.Check(typeof(MenuTests), nameof(RunFreeAvatar));
        }

        [Fact]
        public void PricedAvatar_UnlockSpendsDiamondsOnlyWhenThereAreEnough()
        {
            // Two runs in one fact, each with its own seeded diamond count (20, then 60), so both
            // sides of the price check are covered.
            THostRun.Check(typeof(MenuTests), nameof(RunUnlockWithoutEnoughDiamonds));
            THostRun.Check(typeof(MenuTests), nameof(RunUnlockWithEnoughDiamonds));
        }

        [Fact]
        public void PricedAvatar_TryOpensTheCampaign_ALockedMapOffersAnUnlock_AnOpenMapItsStartDialog()
        {
            THostRun.Check(typeof(MenuTests), nameof(RunTry));
        }

        [Fact]
        public void ResetConfirmed_GivesANewKnightThatStartsAgain()
        {
            THostRun.Check(typeof(MenuTests), nameof(RunReset));
        }

        /// <summary>
        /// Clicks the dialog's button once question shows: from the frame after the one that opened
        /// it, once the menu's own button of the same text is disabled.
        /// </summary>
        private static void ClickWhenAsked(THost host, string question, string button)
        {
            // -1 means the question has not been seen yet; once set, askedFrame stops the search
            // and the click is queued only for the following frame.
            int askedFrame = -1;
            // This assignment replaces any earlier OnFrame handler, so a host can carry only one
            // such hook; RunTry installs its own handler instead of calling this.
            host.OnFrame = frame =>
            {
                // The whole output gathered so far is searched on each frame until the question
                // first appears.
                if (askedFrame < 0 && host.Output.ToString().Contains(question))
                {
                    askedFrame = frame;
                }
                else if (askedFrame >= 0 && frame == askedFrame + 1)
                {
                    // Queued only once, on askedFrame + 1: if the question shows at frame 140, the
                    // click is added at 141, and on later frames neither branch matches.
                    host.Clicks.Add(new TClick { Text = button });
                }
            };
        }

        /// <summary>The only user the run made.</summary>
        private static TServerUser User(TGameServer server)
        {
            // Single throws if the run made no user or more than one, so a duplicate login fails
            // the check instead of being hidden.
            return server.State.Users.Single();
        }

        public static string RunLanguage()
        {
            THost host = new THost { UntilScene = "TSceneChooseAvatar", FramesAfterUntil = 60 };
            host.Pointers.Add(THostRun.Tap("TSceneChooseAvatar", 926, 27, 10));
            return THostRun.Play(host, (server, h) =>
            {
                // A null Config counts as nothing saved; 2 is the language id the French flag must
                // store.
                if (User(server).Config == null || User(server).Config.IdLanguage != 2)
                {
                    return "the language chosen is not saved";
                }
                // The French menu title in the output shows that the menu was redrawn in the saved
                // language, not just that the setting was stored.
                return h.Output.ToString().Contains("Choisissez un personnage") ? null : "the menu is not in French";
            });
        }

        public static string RunFreeAvatar()
        {
            THost host = new THost { UntilScene = "TSceneCampaignMap", FramesAfterUntil = 90 };
            // Start creates the free Knight; then the close icon on the campaign map and OK bring
            // the player back to the menu.
            host.Clicks.Add(new TClick { Text = "Start" });
            host.Pointers.Add(THostRun.Tap("TSceneCampaignMap", 40, 34, 10));
            host.Clicks.Add(new TClick { Text = "OK" });
            return THostRun.Play(host, (server, h) =>
            {
                // Unit type 1 in campaign 2 is the Knight, matching RunReset's CreateAvatar(user,
                // 1, "Knight", 2); the count must be exactly 1, so a second Knight also fails.
                if (User(server).Avatars.Count(a => a.IdAvatarUnitType == 1 && a.IdCampaign == 2) != 1)
                {
                    return "no Knight created";
                }
                // Keeps only the output after the last time the menu scene was logged, so a "Level
                // 1" from an earlier visit does not count; if the marker is missing, Last returns
                // the whole output.
                string backInMenu = h.Output.ToString().Split("scene TSceneChooseAvatar").Last();
                return h.SceneName == "TSceneChooseAvatar" && backInMenu.Contains("Level 1") ? null : "the Knight is not listed back in the menu";
            });
        }

        /// <summary>The user starts with 20 diamonds; the Archer costs 50.</summary>
        public static string RunUnlockWithoutEnoughDiamonds()
        {
            THost host = new THost { UntilScene = "TSceneChooseAvatar", FramesAfterUntil = 60 };
            host.Pointers.Add(THostRun.Tap("TSceneChooseAvatar", 274, 245, 10));
            host.Clicks.Add(new TClick { Text = "Unlock" });
            return THostRun.Play(host, (server, h) =>
            {
                // The 20 diamonds must be untouched, and a null Config counts as the Archer still
                // locked.
                if (User(server).Diamond != 20 || (User(server).Config != null && User(server).Config.IsAvatarUnlocked(2)))
                {
                    return "diamonds spent or Archer unlocked: " + User(server).Diamond;
                }
                // This text from the diamond shop dialog shows that the missing diamonds led to
                // TBuyDiamondDialog instead of an unlock.
                return h.Output.ToString().Contains("Google Play will convert the price") ? null : "no TBuyDiamondDialog";
            }, server => server.Data.Lists.StartDiamond = 20);
        }

        /// <summary>The user starts with 60 diamonds; the Archer costs 50.</summary>
        public static string RunUnlockWithEnoughDiamonds()
        {
            THost host = new THost { UntilScene = "TSceneChooseAvatar", FramesAfterUntil = 90 };
            host.Pointers.Add(THostRun.Tap("TSceneChooseAvatar", 274, 245, 10));
            host.Clicks.Add(new TClick { Text = "Unlock" });
            // The menu's Unlock only opens the confirmation; this hook presses the dialog's own
            // Unlock once the question shows.
            ClickWhenAsked(host, "Are you sure you want to unlock Archer?", "Unlock");
            return THostRun.Play(host, (server, h) =>
            {
                // 60 - 50 = 10 diamonds must remain, and the server's config must list avatar 2 as
                // unlocked.
                if (User(server).Diamond != 10 || !User(server).Config.IsAvatarUnlocked(2))
                {
                    return "Archer not unlocked for 50 of 60 diamonds: " + User(server).Diamond + " left";
                }
                // The client's storage must match the server (unlocked Archer, 10 diamonds), so
                // the menu's view is checked as well as the server state.
                TStorageSingleton storage = TStorageSingleton.GetSingleton();
                return storage.MsgStructUserDetail.MsgStructUserConfigOrNull.IsAvatarUnlocked(2) && storage.UserData.Diamond == 10 ? null : "the menu does not show the Archer unlocked";
            }, server => server.Data.Lists.StartDiamond = 60);
        }

        public static string RunTry()
        {
            THost host = new THost { UntilScene = "TSceneCampaignMap", FramesAfterUntil = 150 };
            host.Pointers.Add(THostRun.Tap("TSceneChooseAvatar", 274, 245, 10));
            host.Clicks.Add(new TClick { Text = "Try" });
            // Map 23 is tapped first to get the unlock offer, and map 22 later, at 80, to get the
            // start dialog.
            host.Pointers.Add(THostRun.Tap("TSceneCampaignMap", 480, 268, 10));
            host.Pointers.Add(THostRun.Tap("TSceneCampaignMap", 239, 338, 80));
            bool isClosed = false;
            // isClosed lets the unlock dialog be closed only once; without it a Close click would
            // be queued on every frame after the text appears.
            host.OnFrame = frame =>
            {
                if (!isClosed && host.Output.ToString().Contains("Unlock Archer?"))
                {
                    isClosed = true;
                    host.Clicks.Add(new TClick { Text = "Close" });
                }
            };
            return THostRun.Play(host, (server, h) =>
            {
                // Four pieces mean three logged presses: the Archer, map 23 and map 22 in their
                // queued order. Piece 2 holds what followed the map 23 tap, and piece 3 what
                // followed map 22.
                string[] taps = h.Output.ToString().Split("press ");
                if (h.SceneName != "TSceneCampaignMap" || taps.Length != 4)
                {
                    return "the Archer's campaign map is not shown";
                }
                // A locked map must show the unlock question and must not show the start button.
                if (!taps[2].Contains("Unlock Archer?") || taps[2].Contains("Start Map"))
                {
                    return "the locked map 23 does not offer an unlock";
                }
                // After map 22, the output must show "The Gate" and a [Start Map] button.
                return taps[3].Contains("The Gate") && taps[3].Contains("[Start Map]") ? null : "no TStartMapDialog for map 22";
            });
        }

        /// <summary>A returning user whose Knight has XP, a skill, gold and map 22 done: Reset, then the dialog's Reset.</summary>
        public static string RunReset()
        {
            THost host = new THost { UntilScene = "TSceneChooseAvatar", FramesAfterUntil = 120 };
            host.Clicks.Add(new TClick { Text = "Reset" });
            ClickWhenAsked(host, "Are you sure you want to reset your Knight?", "Reset");
            // Set by the setup lambda and read by the checker, so the check can tell a newly
            // created Knight from the seeded one.
            int idOld = 0;
            return THostRun.Play(host, (server, h) =>
            {
                // Avatars are read under the server state's lock.
                lock (server.State.Lock)
                {
                    // Single with campaign 2 requires the reset to replace the Knight, not to add
                    // a second one.
                    TServerAvatar knight = User(server).Avatars.Single(a => a.IdCampaign == 2);
                    TEquipment equipment = knight.Equipment;
                    // Each seeded piece of progress must be gone: a new id, unit type 1, no XP, no
                    // completed or explored maps, and no skill increases.
                    if (knight.Id == idOld || knight.IdAvatarUnitType != 1 || knight.XP != 0 || knight.CompletedMaps.Count != 0 || knight.ExploredMaps.Count != 0 || knight.Caracteristics.SkillValuesAlreadyIncreased(true) != 0)
                    {
                        return "the server holds no new Knight: avatar " + knight.Id + ", XP " + knight.XP + ", " + knight.CompletedMaps.Count + " map(s) done";
                    }
                    // Start equipment means no gold and a bag holding exactly one item, artifact
                    // 100; an extra or missing item fails SequenceEqual.
                    if (equipment.Gold != 0 || !equipment.CurrentBag().Select(item => item.ArtifactInstance.IdArtifact).SequenceEqual(new[] { 100 }))
                    {
                        return "the new Knight has not the start equipment";
                    }
                }
                // Only the output after the last "click [Reset]" counts, so a [Start] seen before
                // the reset is ignored.
                return h.Output.ToString().Split("click [Reset]").Last().Contains("[Start]") ? null : "the menu does not offer Start for the new Knight";
            }, server =>
            {
                lock (server.State.Lock)
                {
                    // The user is made with this device's id, so the host logs in as this
                    // returning user.
                    TServerUser user = server.State.CreateUser(SystemInfo.deviceUniqueIdentifier, 5);
                    // Today's date, so this login is not a new day as in ShopTests.RunShops, where
                    // yesterday's date yields a gift.
                    user.LastLoginDay = DateTime.Now.Date;
                    TServerAvatar avatar = server.State.CreateAvatar(user, 1, "Knight", 2);
                    idOld = avatar.Id;
                    // XP, gold, a Fury skill and map 22's completion and exploration are the
                    // progress the reset must clear.
                    avatar.XP = 10;
                    avatar.Equipment = new TEquipmentOneWeapon { Gold = 50 };
                    avatar.Caracteristics = new TCaracteristics { SkillList = new TList<TBonusAndSkillLevel>() };
                    avatar.Caracteristics.SkillList.Add(new TBonusAndSkillLevel { CategoryNameToTranslate = "Knight", TypeNameToTranslate = "Fury", Level = 1 });
                    avatar.CompletedMaps[22] = new[] { true, false, false };
                    avatar.ExploredMaps[22] = new byte[] { 1 };
                }
            });
        }
    }
}
