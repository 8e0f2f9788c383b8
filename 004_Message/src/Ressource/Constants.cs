using System;
using Common.ODX;
namespace Message.Ressource
{
    /// <summary>Contains constants linked to image for outGame GUI.</summary>
    /// -VALUE:ImageRessource:ImageRessource
    public class TConstImageOutGameGUI : TSuper
    {
        /// <summary>The min level image for artifact COMMON background color (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ArtifactBackground2.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ArtifactCommon;
        /// <summary>The min level image for artifact UNCOMMON background color (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ArtifactBackground2.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ArtifactUnCommon;
        /// <summary>The med level image for artifact RARE background color (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ArtifactBackground2.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ArtifactRare;
        /// <summary>The med level image for artifact EPIC background color (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ArtifactBackground2.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ArtifactEpic;
        /// <summary>The med level image for artifact LEGENDARY background color (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ArtifactBackground2.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ArtifactLegendary;
        //--------------
        /// <summary>The min level image for artifact background color (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ArtifactBackground1.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ArtifactCommonBackground;
        /// <summary>The min level image for artifact background color (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ArtifactBackground1.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ArtifactUnCommonBackground;
        /// <summary>The low level image for artifact background color (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ArtifactBackground1.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ArtifactRareBackground;
        /// <summary>The med level image for artifact background color (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ArtifactBackground1.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ArtifactEpicBackground;
        /// <summary>The med level image for artifact background color (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ArtifactBackground1.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ArtifactLegendaryBackground;
        /// <summary>The min level image for artifact background with no bonus color (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ArtifactBackground1.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ArtifactNoBonusBackground;
        //------
        /// <summary>The drop image for artifact, first half (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ArtifactDrop.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ArtifactDrop;
        /// <summary>The one hand weapon image for artifact, first half (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ArtifactOneHandWeapon.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ArtifactOneHandWeapon;
        /// <summary>The two hands weapon image for artifact, first half (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ArtifactTwoHandsWeapon.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ArtifactTwoHandsWeapon;
        /// <summary>The low level image for artifact tier, first half (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ArtifactTier1.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ArtifactTier1;
        /// <summary>The low level image for artifact tier, first half (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ArtifactTier2.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ArtifactTier2;
        /// <summary>The med level image for artifact tier, first half (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ArtifactTier3.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ArtifactTier3;
        //------
        /// <summary>The image for the Action Mode, first half (16 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ScenarioTypeAction.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ScenarioAction;
        /// <summary>The image for the Commander Mode, first half (16 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ScenarioTypeCommander.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ScenarioCommander;
        /// <summary>The image for the Exploration Mode, first half (16 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ScenarioTypeExploration.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ScenarioExploration;
        /// <summary>The image for the Defense Mode, first half (16 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ScenarioTypeDefense.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ScenarioDefense;
        //------
        /// <summary>The image used for the ButtonArtifactSoundOnOff, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ButtonSoundOnOff
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 SoundOnOff;
        /// <summary>The image used for the ButtonArtifactSoundOn, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ButtonSoundOn
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 SoundOn;
        /// <summary>The image used for the ButtonArtifactSoundOff, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ButtonSoundOff
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 SoundOff;
        /// <summary>The image used for the ButtonArtifactMusicOn, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ButtonMusicOn
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 MusicOn;
        /// <summary>The image used for the ButtonArtifactMusicOff, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ButtonMusicOff
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 MusicOff;
        /// <summary>The image used for the OutGameAchievement, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ButtonAchievement
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 Achievements;
        /// <summary>The image used for the OutGameAchievementDaily, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ButtonAchievementDaily
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 AchievementsDaily;
        /// <summary>The image used for the OutGameBestiary, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/OutGameBestiary.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 Bestiary;
        /// <summary>The image used for the OutGameHelp, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/OutGameHelp.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 Help;
        /// <summary>The image used for the ButtonArtifactSurvival, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ButtonSurvival.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 Survival;
        //------
        /// <summary>The image for the ButtonArtifactCompleted, first half (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/LaunchMapCompleted.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 LaunchMapCompleted;
        /// <summary>The image for the ButtonArtifactNotCompleted, first half (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/LaunchMapNotCompleted.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 LaunchMapNotCompleted;
        /// <summary>The image for the ScenarioCompletedNot, first half (16 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ScenarioCompletedNot.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 CompletedNot;
        /// <summary>The image for the ScenarioCompletedEasy, first half (16 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ScenarioCompletedEasy.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 CompletedEasy;
        /// <summary>The image for the ScenarioCompletedNormal, first half (16 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ScenarioCompletedNormal.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 CompletedNormal;
        /// <summary>The image for the ScenarioCompletedHard, first half (16 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ScenarioCompletedHard.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 CompletedHard;
        //------
        /// <summary>The image used for the ButtonSkillInstant, first half (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ButtonSkillInstant.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 SkillInstant;
        /// <summary>The image used for the ButtonSkillWithTarget, first half (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ButtonSkillWithTarget.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 SkillWithTarget;
        /// <summary>The image used for the all avatar.
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/avatarSelection.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "Avatar selection image!!")] public Int32 BonusPermanent;
        /// <summary>The image background for buttons.
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ButtonBackground.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ButtonBackground;
        /// <summary>The image used ShopCurrentOffers (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ShopCurrentOffers.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ShopCurrentOffers;
        /// <summary>The image used for the ShopArmors (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ShopArmors.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ShopArmors;
        /// <summary>The image used for the ShopHelmets (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ShopHelmets.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ShopHelmets;
        /// <summary>The image used for the ShopWeapons (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ShopWeapons.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ShopWeapons;
        /// <summary>The image used for the ShopGems (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ShopGems.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ShopGems;
        /// <summary>The image used for the ShopPotions (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ShopPotions.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ShopPotions;
        /// <summary>The image used for the ShopReset (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ShopReset.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ShopReset;
        /// <summary>The image used for the ShopBuyWithDiamond (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ShopBuyWithDiamond.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ShopBuyWithDiamond;
        /// <summary>The image used for the ShopBuyWithGold (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ShopBuyWithGold.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ShopBuyWithGold;
        /// <summary>The image used for the ShopSell (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ShopSell.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ShopSell;
        /// <summary>The image used for the ShopValue (8 bits)(32 bits).
        /// In GGG file format: A8L8, A8L8, A8L8, A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/ShopValue.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ShopValue;
        /// <summary>The image used for the OutGameTutorialArrowTopLeft (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/OutGameTutorialArrowTopLeft.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 TutorialArrowTopLeft;
        /// <summary>The image used for the OutGameTutorialArrowRight (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/OutGameTutorialArrowRight.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 TutorialArrowRight;
        /// <summary>The image used for the OutGameTutorialSurvival (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/OutGameTutorialSurvival.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 TutorialSurvival;
        //------
        /// <summary>The button image for checked.
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameButtonChecked.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 Checked;
        /// <summary>The button image for unchecked.
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameButtonUnchecked.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 Unchecked;
    }
    /// <summary>Contains constants linked to image for inGame GUI.</summary>
    /// -VALUE:ImageRessource:ImageRessource
    public class TConstImageInGameGUI : TSuper
    {
        /// <summary>The button image for attack, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceAttack.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 AttackIcon;
        /// <summary>The button image for stop, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceStop.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 StopIcon;
        /// <summary>The button image for move, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceMove.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 MoveIcon;
        /// <summary>The button image for heal, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceHeal.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 HealIcon;
        /// <summary>The button image for suicide, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceSuicide.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 SuicideIcon;
        /// <summary>The button image for rally point, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceRallyPoint.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 RallyPointIcon;
        /// <summary>The button image for empty.
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceEmpty.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 EmptyIcon;
        /// <summary>The image used for no artifact.
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceEmptyArtifactSlot.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 EmptyArtifactSlot;
        //------
        /// <summary>The button image for trash.
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceTrash.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 TrashIcon;
        /// <summary>The button image for sell.
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceSell.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 SellIcon;
        /// <summary>The button image for cancel.
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceCancel.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 CancelIcon;
        /// <summary>The button image for icon formation square for On.
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceFormationSquareOn.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 IconFormationSquareOn;
        /// <summary>The button image for icon formation square for Off.
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceFormationSquareOff.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 IconFormationSquareOff;
        /// <summary>The button image for icon formation column for On.
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceFormationDiagonalOn.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 IconFormationColumnOn;
        /// <summary>The button image for icon formation column for Off.
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceFormationDiagonalOff.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 IconFormationColumnOff;
        /// <summary>The button image for icon formation line On.
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceFormationLineOn.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 IconFormationLineOn;
        /// <summary>The button image for icon formation line Off.
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceFormationLineOff.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 IconFormationLineOff;
        //------
        /// <summary>The button image for icon revert tecipt.
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceTipRecall.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 IconScenarioTipRecall;
        /// <summary>The button image for icon vertial GUI, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceVertical.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 VerticalGUI;
        //------
        /// <summary>The button image for camera free On, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceCameraFreeOn.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 CameraFreeOn;
        /// <summary>The button image for camera free Off, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceCameraFreeOff.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 CameraFreeOff;
        /// <summary>The button image for camera follow a unit On, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceCameraTargetOn.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 CameraFollowOn;
        /// <summary>The button image for camera follow a unit Off, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceCameraTargetOff.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 CameraFollowOff;
        //------
        /// <summary>The button image for avatar.
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitWindowAvatar.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 AvatarSheetIcon;
        /// <summary>The button image for menu.
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameButtonMenu.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 MenuIcon;
        /// <summary>The button image for close.
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceClose.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 CloseIcon;
        /// <summary>The button image for minimap.
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameButtonMiniMap.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 MinimapIcon;
        /// <summary>The button image for quit.
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceQuit.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 QuitIcon;
        /// <summary>The button image for abandon.
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameInterfaceAbandon.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 AbandonIcon;
        /// <summary>The image used for the current object target.
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameCameraTarget.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 AvatarCurrentTarget;
    }

    /// <summary>Contains constants linked to image for units.</summary>
    /// -VALUE:ImageRessource:ImageRessource
    public class TConstImageUnit : TSuper
    {
        /// <summary>The life recovery icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitLifeRecovery.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 LifeRecoveryIcon;
        /// <summary>The mana recovery icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitManaRecovery.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ManaRecoveryIcon;
        /// <summary>The wisdom icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitWisdom.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 WisdomIcon;
        //------
        /// <summary>The luck icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitLuck.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 LuckIcon;
        //------
        /// <summary>The damage icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitDamage.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 DamageIcon;
        /// <summary>The critical damage icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitCriticalDamage.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 CriticalDamageIcon;
        /// <summary>The heal icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitHeal.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 HealIcon;
        //------
        /// <summary>The armor icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitArmor.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ArmorIcon;
        /// <summary>The armor melee icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitArmorMelee.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ArmorMeleeIcon;
        /// <summary>The armor projectile icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitArmorProjectile.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ArmorProjectileIcon;
        /// <summary>The armor magic icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitArmorAttackMagic.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ArmorAttackMagicIcon;
        //------
        /// <summary>The protection value icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitPV.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 PVIcon;
        //------
        /// <summary>The mana icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitMana.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ManaIcon;
        /// <summary>The XP icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitXP.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 XPIcon;
        /// <summary>The life drain icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitLifeDrain.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 LifeDrainIcon;
        /// <summary>The mana drain icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitManaDrain.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ManaDrainIcon;
        /// <summary>The RaiseTheDead icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitRaiseTheDead.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 RaiseTheDeadIcon;
        //------
        /// <summary>The waiting time icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitWaitingTime.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 WaitingTimeIcon;
        /// <summary>The reload time icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitReloadTime.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ReloadTimeIcon;
        //------
        /// <summary>The action on friends icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitActionOnFriends.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ActionOnFriendsIcon;
        /// <summary>The splash radius icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitSplashRadius.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 SplashRadiusIcon;
        /// <summary>The splash number of unit radius icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitSplashNumberOfUnit.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 SplashNumberOfUnitIcon;
        //------
        /// <summary>The mez time icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitMez.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 MezIcon;
        /// <summary>The stun time icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitStun.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 StunIcon;
        /// <summary>The root modifier icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitRoot.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 RootIcon;
        /// <summary>The kick modifier icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitKick.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 KickIcon;
        /// <summary>The light radius icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitLight.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 LightIcon;
        /// <summary>The furtivity icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitFurtivity.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 FurtivityIcon;
        /// <summary>The unit strength icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitStrength.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 StrengthIcon;
        /// <summary>The unit agility icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitAgility.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 AgilityIcon;
        /// <summary>The unit intelligence icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitIntelligence.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 IntelligenceIcon;
        //------
        /// <summary>The defense magic icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitDefenseMagic.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 IconDefenseMagic;
        /// <summary>The attack magic icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitAttackMagic.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 IconAttackMagic;
        /// <summary>The melee icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitMelee.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 IconMelee;
        /// <summary>The projectile icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitProjectile.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 IconProjectile;
        /// <summary>The gold icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitGold.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 GoldIcon;
        /// <summary>The diamond icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitDiamond.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 DiamondIcon;
        //------
        /// <summary>The gold plus icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitGoldPlus.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 GoldPlusIcon;
        /// <summary>The diamond plus icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitDiamondPlus.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 DiamondPlusIcon;
        /// <summary>The life flask plus icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitLifeFlaskPlus.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 LifeFlaskPlusIcon;
        /// <summary>The mana plus icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitManaFlaskPlus.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ManaFlaskPlusIcon;
        /// <summary>The damage plus icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitDamageFlaskPlus.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 DamageFlaskPlusIcon;
        /// <summary>The armor plus icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitArmorFlaskPlus.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 ArmorFlaskPlusIcon;
        /// <summary>The gem tier icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitGemPlus.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 GemPlusIcon;
        /// <summary>The bag size icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitBagPlus.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 BagPlusIcon;

        //------
        /// <summary>The backpack empty image (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitBackPackEmpty.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 BackPackIcon;
        /// <summary>The backpack pointing up image (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitBackPackLevelUp.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 BackPackIconLevelUp;
        /// <summary>The backpack full image (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitBackPackFull.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 BackPackIconFull;
        //------
        /// <summary>The level up icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitLevelUp.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 LevelUpIcon;
        /// <summary>The new skill icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitNewSkill.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 NewSkillIcon;
        //------
        /// <summary>The unit image for shadow color (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitShadow.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 Shadow;
        /// <summary>The unit image for human color (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitHuman.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 Human;
        /// <summary>The unit image for demonic level 1 color (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitDemonLevel1.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 Level1;
        /// <summary>The unit image for demonic level 2 color (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitDemonLevel2.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 Level2;
        /// <summary>The unit image for demonic level 3 color (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitDemonLevel3.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 Level3;
        /// <summary>The unit image for invulnerability effect (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitInvulnerabilityStatus.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 Invulnerability;
        /// <summary>The unit image for invulnerability effect (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitInvulnerabilityIcon.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 InvulnerabilityIcon;
        /// <summary>The level avatar icon (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitSkillLevelOn.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 SkillLevelOn;
        /// <summary>The level avatar icon off (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitSkillLevelOff.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 SkillLevelOff;
        //------
        /// <summary>The button image for equipment empty for helmet (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/AvatarEquipmentEmptyHelmet.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 EquipmentIconHelmet;
        /// <summary>The button image for equipment empty for armor, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/AvatarEquipmentEmptyPlastron.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 EquipmentIconArmor;
        /// <summary>The button image for equipment empty for hand, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/AvatarEquipmentEmptyHand.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 EquipmentIconHand;
        /// <summary>The button image for equipment empty for shield (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/AvatarEquipmentEmptyShield.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 EquipmentIconShield;
        /// <summary>The button image for equipment empty for gem (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/AvatarEquipmentEmptyPerk.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 EquipmentIconGem;
        /// <summary>The button image for equipment empty for boot (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/AvatarEquipmentEmptyBoot.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 EquipmentIconBoot;
        /// <summary>The button image for equipment empty for glove (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/AvatarEquipmentEmptyGlove.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 EquipmentIconGlove;
        /// <summary>The empty icon for equipment.
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/AvatarEquipmentEmpty.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 EquipmentIconEmpty;
        /// <summary>The image used for the target icon.
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/UnitIconEnemy.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 EnemyIcon;
    }

    /// <summary>Contains constants linked to image for mouse cursors.</summary>
    /// -VALUE:ImageRessource:ImageRessource
    public class TConstImageMouse : TSuper
    {
        /// <summary>The cursor image used for arrow, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameMouseCursorArrow.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 CursorArrow;
        /// <summary>The cursor image used for move, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameMouseCursorMove.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 CursorMove;
        /// <summary>The cursor image used for attack, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameMouseCursorAttack.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 CursorAttack;
        /// <summary>The cursor image used for heal, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameMouseCursorHeal.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 CursorHeal;
        /// <summary>The cursor image used for move & attack, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameMouseCursorMoveAttack.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 CursorMoveAttack;
        /// <summary>The cursor image used for big move , (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameMouseCursorMoveBig.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 CursorMoveBig;
        /// <summary>The cursor image used for big attack, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameMouseCursorAttackBig.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 CursorAttackBig;
        /// <summary>The cursor image used for big heal, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameMouseCursorHealBig.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 CursorHealBig;
        /// <summary>The cursor image used for rally point, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameMouseCursorRallyPoint.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 CursorRallyPoint;
        /// <summary>The cursor image used for hand, (8 bits)(8 bits).
        /// In GGG file format: A8L8. With _:transparent color.</summary>
        /// -METADATA:In:"$/Public/Hardware/InGameMouseCursorHand.png
        [ODX]
        [ODXConstraintIsImageAttribute(Tip = "_")] public Int32 CursorHand;
    }

    /// <summary>Contains constants linked to map.</summary>
    /// -VALUE:MapRessource:MapRessource
    public class TConstMap : TSuper
    {
        /// <summary>Map number 1 for demo.
        /// In MAM file format.</summary>
        [ODX]
        [ODXConstraintIsMapAttribute(Tip = "_", AllowSinglePlayer = true, AllowMultiplayer = false, OnlyValidated = true)] public Int32 DemoMap1;
        /// <summary>Map number 2 for demo.
        /// In MAM file format.</summary>
        [ODX]
        [ODXConstraintIsMapAttribute(Tip = "_", AllowSinglePlayer = true, AllowMultiplayer = false, OnlyValidated = true)] public Int32 DemoMap2;
        /// <summary>Map number 1 for tutorial.
        /// In MAM file format.</summary>
        [ODX]
        [ODXConstraintIsMapAttribute(Tip = "_", AllowSinglePlayer = true, AllowMultiplayer = false, OnlyValidated = true)] public Int32 TutorialAction;
        /// <summary>Map number 2 for tutorial.
        /// In MAM file format.</summary>
        [ODX]
        [ODXConstraintIsMapAttribute(Tip = "_", AllowSinglePlayer = true, AllowMultiplayer = false, OnlyValidated = true)] public Int32 TutorialCommander;
    }

    /// <summary>Contains constants linked to sounds.</summary>
    /// -VALUE:SoundRessource:SoundRessource
    public class TConstSound : TSuper
    {
        /// <summary>The normal music during outGame.
        /// In MP3 file format.</summary>
        [ODX]
        [ODXConstraintIsSoundNotNullAttribute(Tip = "_")] public Int32 OutGameMusic;
        /// <summary>The sound when a button is touched when outGame.
        /// In MP3 file format.</summary>
        [ODX]
        [ODXConstraintIsSoundAttribute(Tip = "_")] public Int32 OutGameButtonClick;
        /// <summary>The sound when a button to wake up is touched when outGame.
        /// In MP3 file format.</summary>
        [ODX]
        [ODXConstraintIsSoundNotNullAttribute(Tip = "_")] public Int32 OutGameWakeUp;
        //-----
        /// <summary>The sound when a box for an artifact is opening.
        /// In MP3 file format.</summary>
        [ODX]
        [ODXConstraintIsSoundNotNullAttribute(Tip = "_")] public Int32 ArtifactBoxOpen;
        /// <summary>The sound volume when a box for an artifact is opening.
        /// In MP3 file format.</summary>
        [ODX]
        [ODXConstraintIsDoubleBorneAttribute(Tip = "_", Min = 0d, Max = 1d)] public Double ArtifactBoxOpenVolume;
        /// <summary>The sound when a gold artifact is taken.
        /// In MP3 file format.</summary>
        [ODX]
        [ODXConstraintIsSoundNotNullAttribute(Tip = "_")] public Int32 ArtifactGoldTaken;
        /// <summary>The sound volume when a gold artifact is taken.
        /// In MP3 file format.</summary>
        [ODX]
        [ODXConstraintIsDoubleBorneAttribute(Tip = "_", Min = 0d, Max = 1d)] public Double ArtifactGoldTakenVolume;
        /// <summary>The sound when an artifact is taken.
        /// In MP3 file format.</summary>
        [ODX]
        [ODXConstraintIsSoundNotNullAttribute(Tip = "_")] public Int32 ArtifactOtherTaken;
        /// <summary>The sound volume when an artifact is taken.
        /// In MP3 file format.</summary>
        [ODX]
        [ODXConstraintIsDoubleBorneAttribute(Tip = "_", Min = 0d, Max = 1d)] public Double ArtifactOtherTakenVolume;
    }
}
