using System;
using System.Linq;
using Common.Avatar;
using Common.Generic;
using Common.Unit;
using GameServer;
using Host;
using SlotManager;
using UnitTemplate.ArtifactType;
using UnitTemplate.Common;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The main menu's avatar sheet (Skills tab) and Equipment tab, played from the start through the
    /// host against the server stand-in, and the rules they rest on.
    /// </summary>
    [Collection("Server")]
    public class AvatarTests
    {
        [Fact]
        public void EquipmentTab_EquipsTheBagArmorAndBuysAFlask()
        {
            THostRun.Check(typeof(AvatarTests), nameof(RunEquipment));
        }

        /// <summary>
        /// New Knight (Start), Equipment tab: the Leather Armor dragged from the bag's first place to
        /// the trunk slot, then the life flask's plus and the first Buy (1 flask, 1 diamond).
        /// </summary>
        public static string RunEquipment()
        {
            THost host = new THost { MaxFrames = 600 };
            host.Clicks.Add(new TClick { Text = "Start" });
            host.Clicks.Add(new TClick { Text = "Equipment" });
            host.Pointers.Add(new TPointer { Scene = "TSceneCampaignMap", Frame = 60, From = new Vector2(455, 371), To = new Vector2(544, 193), Frames = 30, IsPress = true });
            host.Pointers.Add(THostRun.Tap("TSceneCampaignMap", 555, 461, 150));
            host.Clicks.Add(new TClick { Text = "Buy" });
            return THostRun.Play(host, (server, h) =>
            {
                lock (server.State.Lock)
                {
                    TServerUser user = server.State.Users.Single();
                    TEquipmentOneWeapon equipment = user.Avatars.Single(a => a.IdCampaign == 2).Equipment as TEquipmentOneWeapon;
                    TEquipmentItem flask = equipment.CurrentBag().Find(item => item.ArtifactInstance.IdArtifact == TArtifactConst.LIFE_FLASK);
                    if (equipment.CurrentArmorArtifactInstance == null || equipment.CurrentArmorArtifactInstance.IdArtifact != 100 || equipment.CurrentBag().Exists(item => item.ArtifactInstance.IdArtifact == 100))
                    {
                        return "the server's equipment does not wear the Leather Armor (100) taken from the bag";
                    }
                    if (flask == null || flask.Quantity != 1 || user.Diamond != 4)
                    {
                        return "no life flask bought for 1 diamond: " + (flask == null ? 0 : flask.Quantity) + " flask(s), " + user.Diamond + " diamonds left";
                    }
                    return null;
                }
            });
        }

        [Fact]
        public void SkillsTab_LevelUpSpendsTheFreePoint()
        {
            THostRun.Check(typeof(AvatarTests), nameof(RunLevelUp));
        }

        /// <summary>
        /// The player's Knight at level 2 (two skill points; campaign 2 gives the first level of its
        /// first skill), with XP so Continue shows: Continue, Skills, Details, the first level of
        /// Fury, Upgrade, OK.
        /// </summary>
        public static string RunLevelUp()
        {
            THost host = new THost { MaxFrames = 600 };
            host.Clicks.Add(new TClick { Text = "Continue" });
            host.Clicks.Add(new TClick { Text = "Skills" });
            host.Clicks.Add(new TClick { Text = "Details" });
            host.Pointers.Add(THostRun.Tap("TSceneCampaignMap", 600, 403, 60));
            host.Clicks.Add(new TClick { Text = "Upgrade" });
            // OK, tapped once the upgrade dialog is gone (a click right after a dialog closes is ignored).
            host.Pointers.Add(THostRun.Tap("TSceneCampaignMap", 538, 526, 150));
            return THostRun.Play(host, (server, h) =>
            {
                lock (server.State.Lock)
                {
                    TCaracteristics caracteristics = server.State.Users.Single().Avatars.Single(a => a.IdCampaign == 2).Caracteristics;
                    if (caracteristics.SkillList == null || !caracteristics.SkillList.Exists(skill => skill.TypeNameToTranslate == "Fury" && skill.Level == 1) || caracteristics.SkillValuesAlreadyIncreased(true) != 2)
                    {
                        return "the server did not record Fury level 1 as the second skill point: " + (caracteristics.SkillList == null ? "no skill" : string.Join(", ", caracteristics.SkillList.Select(skill => skill.TypeNameToTranslate + " " + skill.Level)));
                    }
                    return null;
                }
            }, server =>
            {
                lock (server.State.Lock)
                {
                    TServerUser user = server.State.CreateUser(SystemInfo.deviceUniqueIdentifier, 5);
                    user.LastLoginDay = DateTime.Now.Date;
                    TServerAvatar avatar = server.State.CreateAvatar(user, 1, "Knight", 2);
                    avatar.XP = 10;
                    avatar.Equipment = new TEquipmentOneWeapon();
                    avatar.Caracteristics = new TCaracteristics();
                }
            });
        }

        /// <summary>A skill point per level: the levels of the skills bought count, and campaign 1 counts one more.</summary>
        [Fact]
        public void SkillPointsSpentAreTheSkillLevels()
        {
            TCaracteristics caracteristics = new TCaracteristics();
            Assert.Equal(0, caracteristics.SkillValuesAlreadyIncreased(true));
            caracteristics.SkillList = new TList<TBonusAndSkillLevel>();
            caracteristics.SkillList.Add(new TBonusAndSkillLevel { CategoryNameToTranslate = "Knight", TypeNameToTranslate = "Toughness", Level = 2 });
            caracteristics.SkillList.Add(new TBonusAndSkillLevel { CategoryNameToTranslate = "Knight", TypeNameToTranslate = "Fury", Level = 1 });
            Assert.Equal(3, caracteristics.SkillValuesAlreadyIncreased(true));
            Assert.Equal(4, caracteristics.SkillValuesAlreadyIncreased(false));
        }

        /// <summary>An armor goes only on the trunk (or in the bag), a helmet only on the head; a flask takes no place at all.</summary>
        [Fact]
        public void ArtifactGoesOnlyIntoASlotThatTakesIt()
        {
            TGameODX.Get();
            TSlotManagerEquipmentOneWeapon slotManager = new TSlotManagerEquipmentOneWeapon();
            TEquipmentOneWeapon equipment = new TEquipmentOneWeapon();
            TArtifactArmor armor = new TArtifactArmor { Id = 100, Armor = new TArmorConstant { DamageReduction = 1 } };
            TArtifactHelmet helmet = new TArtifactHelmet { Id = 101, Armor = new TArmorConstant { DamageReduction = 1 } };
            TArtifactPotion flask = new TArtifactPotion { Id = TArtifactConst.LIFE_FLASK, NoSpaceNeededInEquipment = true };
            Assert.Equal(new[] { 1, -1 }, new[] { 1, 2, 3, 4, 9, 10, -1 }.Where(slot => slotManager.CanArtifactBeAssignedToSlot(armor, slot, equipment)));
            Assert.Equal(new[] { 2, -1 }, new[] { 1, 2, 3, 4, 9, 10, -1 }.Where(slot => slotManager.CanArtifactBeAssignedToSlot(helmet, slot, equipment)));
            Assert.False(slotManager.CanArtifactBeAssignedToSlot(flask, -1, equipment));

            // Added, an armor is worn while the trunk is free, then goes to the bag.
            TEquipment withArmor = equipment.CloneAndAddArtifact(new TArtifactInstance(100), armor, 1).CloneAndAddArtifact(new TArtifactInstance(100), armor, 1);
            Assert.Equal(100, ((TEquipmentOneWeapon)withArmor).CurrentArmorArtifactInstance.IdArtifact);
            Assert.Equal(100, withArmor.CurrentBag().Single().ArtifactInstance.IdArtifact);
        }
    }
}
