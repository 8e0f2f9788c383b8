/*
 * Defines a pickup unit type that holds one generated artifact and hands it to the first avatar in
 * range. Init registers three per-unit properties (State, ArtifactInstance, NoXP) and four states.
 * The exit callbacks of those states drive the lifecycle: leaving WaitInit rolls an artifact
 * instance, leaving Detect sets State to 1, leaving PreShoot sets State to 2 and gives the item,
 * and leaving PostShoot kills the unit. TBrainArtifact reads the same two properties to pick each
 * next state, so the callbacks and the brain must agree on the State values. The instance is
 * cleared on creation, on load and on editor save, so it is rolled again at run time rather than
 * kept from saved data.
 */
using System;
using System.Linq;
using Common.Unit;
using Common.Avatar;
using Common.CommandIA;
using Common.Generic;
using Message.Ressource;
using Common.ODX;
using Common.CommandProtocol;
using UnitTemplate.Common;
using UnitTemplate.StateType;
using UnitTemplate.Helper;
using Common.Geom;
using Common.CommandBase;
using Common.Helper;
using Message.Interface;
using Message.Unit;

namespace UnitTemplate.UnitType
{
    public class TUnitTemplateArtifact : TGenericUnitTypeFromTemplate<TUnitTemplateDataArtifact>
    {
        /// <summary>
        /// Init fills these four state handles, and TBrainArtifact reads them through the read-only
        /// properties below; they are null until Init has run.
        /// </summary>
        TStateType m_StateWaitInit;
        TStateType m_StateDetect;
        TStateType m_StatePreShoot;
        TStateType m_StatePostShoot;

        /// <summary>
        /// Pickup zone shared by Detect and PreShoot. Only the data constructor sets it, to a
        /// circle of radius 1.5, so a type built with the parameterless constructor has no surface.
        /// </summary>
        TSurface m_Surface;

        /// <summary>
        /// The exit callbacks and the display methods use this loader to look up TArtifact
        /// definitions by id; it is set by Init or by SetRessourceLoader.
        /// </summary>
        IRessourceLoader m_RessourceLoader;



        public TStateType StateWaitInit
        {
            get { return m_StateWaitInit; }
        }

        public TStateType StateDetect
        {
            get { return m_StateDetect; }
        }

        public TStateType StatePreShoot
        {
            get { return m_StatePreShoot; }
        }

        public TStateType StatePostShoot
        {
            get { return m_StatePostShoot; }
        }

        public TUnitTemplateArtifact()
            : base()
        {

        }

        public TUnitTemplateArtifact(TUnitTemplateDataArtifact data, TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
            : base((TUnitTemplateData)data, dicoFXToTimeInterval)
        {
            m_Surface = new TSurface_Circle() { Radius = 1.5 };
        }

        /// <summary>
        /// If we want to go to coordinate of unit, there is no need to go to ground.
        /// Consequently, no collision will occur with this unit when creating route with route building system
        /// And so avatar won't be blocked by artifacts
        /// </summary>
        /// <returns></returns>
        public override bool HasGroundCollision()
        {
            return false;
        }

        /// <summary>
        /// Sets only the loader used by the lookups below, without registering any properties or
        /// states.
        /// </summary>
        public void SetRessourceLoader(IRessourceLoader ressourceLoader)
        {
            m_RessourceLoader = ressourceLoader;
        }

        public override void Init(IRessourceLoader ressourceLoader)
        {
            m_RessourceLoader = ressourceLoader;
            base.Init(ressourceLoader);

            this.ShouldAIShootAtIt = false;

            this.IsAlwaysVisibleIfNeutral = false;
            this.IsUsable = true;
            this.IsSelectionable = true;

            TODX odx = TODX.GetSingleton();

            // The three properties are registered in the order State, ArtifactInstance, NoXP. That
            // order matches the positions 0, 1 and 2 read by PropertyTypeState,
            // PropertyTypeArtifactInstance and PropertyTypeNoXP below.
            AddOrReUsePropertyInt(odx, "/CommonProperty/State", false, "State");
            AddOrReUsePropertyObject(odx, "/CommonProperty/ArtifactInstance", false, "ArtifactInstance", typeof(TArtifactInstance));
            AddOrReUsePropertyBool(odx, "/CommonProperty/NoXP", false, "NoXP");

            // WaitInit is built with this avatar-on-map command and a limit of 1000000; its exit
            // callback is where the artifact instance is rolled.
            TCommandWaitAvatarIsOnMap cmdWaitAvatar = new TCommandWaitAvatarIsOnMap();

            m_StateWaitInit = this.AddState(odx, "WaitInit", "W", UnitTemplateData.RootDatabaseName + "/WaitInit", false);
            new TStateTypeBuilderWait(false, cmdWaitAvatar, 1000000, WaitInit_OnExitOnMasterOrSlaveOnly).Build(this.m_StateWaitInit);

            m_StateDetect = this.AddState(odx, "Detect", "D", UnitTemplateData.RootDatabaseName + "/Detect", false);
            // Detect is built with 0.5, the pickup circle, the negation of IsInABox and the
            // loader; its exit does nothing except advance State to 1.
            new TStateTypeBuilderWaitIsTaken(0.5, !UnitTemplateData.IsInABox, m_Surface, this.Detect_OnExitOnMasterOrSlaveOnly, ressourceLoader).Build(this.m_StateDetect);

            this.m_StatePreShoot = this.AddState(odx, "PreShoot", "BS", UnitTemplateData.RootDatabaseName + "/PreShoot", false);
            // PreShoot and PostShoot are short waits of 0.01, and their exits do the real work:
            // PreShoot gives the item away and PostShoot removes the unit.
            new TStateTypeBuilderWait(false, false, 0.01, this.PreShoot_OnExitOnMasterOrSlaveOnly).Build(this.m_StatePreShoot);

            this.m_StatePostShoot = this.AddState(odx, "PostShoot", "AS", UnitTemplateData.RootDatabaseName + "/PostShoot", false);
            new TStateTypeBuilderWait(false, false, 0.01, this.PostShoot_OnExitOnMasterOrSlaveOnly).Build(this.m_StatePostShoot);
        }

        public override bool CheckAndCorrectBeforeSaveInEditor(TUnit unit, out string error)
        {
            // The generated instance is cleared only when the base checks pass, so a map saved
            // from the editor never stores a rolled artifact. A failed check leaves the instance
            // in place and returns false with the base error.
            if (base.CheckAndCorrectBeforeSaveInEditor(unit, out error))
            {
                TPropertyObject prop = unit.FindProperty(PropertyTypeArtifactInstance) as TPropertyObject;
                prop.ObjectValue = null;
                return true;
            }
            return false;
        }

        public TPropertyTypeInt PropertyTypeState
        {
            get { return GetPropertyInt(0); }
        }

        public TPropertyTypeObject PropertyTypeArtifactInstance
        {
            get { return GetPropertyObject(1); }
        }

        public TPropertyTypeBool PropertyTypeNoXP
        {
            get { return GetPropertyBool(2); }
        }

        /// <summary>
        /// Artifact units report themselves as neutral in every case, whoever owns them.
        /// </summary>
        public override bool IsAlwaysNeutral()
        {
            return true;
        }

        public override void InitOnMaster()
        {
            // Installs TBrainArtifact, which reads State and ArtifactInstance to pick each next
            // state.
            this.Brain = new TBrainArtifact();
        }

        protected override void AfterCreateUnitOnMaster(TUnit unit)
        {
            base.AfterCreateUnitOnMaster(unit);
            // Resetting the instance to null makes the brain start a new unit in WaitInit, whose
            // exit rolls a fresh artifact.
            TPropertyObject prop = unit.FindProperty(PropertyTypeArtifactInstance) as TPropertyObject;
            prop.ObjectValue = null;
        }

        protected override void AfterLoadUnitOnMaster(TUnit unit)
        {
            base.AfterLoadUnitOnMaster(unit);
            TPropertyObject prop = unit.FindProperty(PropertyTypeArtifactInstance) as TPropertyObject;
            // The same reset runs after load, so any instance held in saved data is discarded and
            // rolled again.
            prop.ObjectValue = null;
        }

        /// <summary>
        /// State is 0 before detection, 1 after Detect and 2 after PreShoot; the brain maps these
        /// values to the next state.
        /// </summary>
        public int GetState(TUnit unit)
        {
            TPropertyInt prop = unit.FindProperty(PropertyTypeState) as TPropertyInt;
            return prop.IntValue;
        }

        public TArtifactInstance GetArtifactInstance(TUnit unit)
        {
            TPropertyObject prop = unit.FindProperty(PropertyTypeArtifactInstance) as TPropertyObject;
            return prop.ObjectValue as TArtifactInstance;
        }

        /// <summary>
        /// There is no range check here: any value other than 0 or 1 makes the brain choose
        /// PostShoot.
        /// </summary>
        public void SetState(TUnit unit, int state)
        {
            TPropertyInt prop = unit.FindProperty(PropertyTypeState) as TPropertyInt;
            prop.IntValue = state;
        }

        private void Detect_OnExitOnMasterOrSlaveOnly(TUnit unit)
        {
            // Outside edit mode State becomes 1. In edit mode it keeps its value, so the brain
            // keeps returning Detect.
            if (!unit.World.IsEditMode)
            {
                int state = this.GetState(unit);
                this.SetState(unit, 1);
            }
        }


        /// <summary>
        /// Wraps a definition in a new instance built from its Id alone; none of the quality or
        /// echelon bonus methods used in WaitInit are called on it.
        /// </summary>
        public TList<TCommandAtomicOnUnit> PrepareCommand(TArtifact artifact, bool noXP)
        {
            return this.PrepareCommand(new TArtifactInstance(artifact.Id), noXP);
        }

        /// <summary>
        /// Builds the two property-setting commands that let a newly spawned artifact unit start
        /// with this instance and NoXP flag. The indices come from this template's PropertyList, so
        /// call it on the template the spawned unit will use, as PreShoot does with the
        /// /UTV/Artifact template.
        /// </summary>
        public TList<TCommandAtomicOnUnit> PrepareCommand(TArtifactInstance artifactInstance, bool noXP)
        {
            TList<TCommandAtomicOnUnit> cmdList = new TList<TCommandAtomicOnUnit>();

            TCommandSetPropertyObject cmdArtifact = new TCommandSetPropertyObject();
            cmdArtifact.TargetObject = artifactInstance;
            cmdArtifact.PropertyIndice = PropertyList.IndexOf(PropertyTypeArtifactInstance);

            cmdList.Add(cmdArtifact);

            TCommandSetPropertyBool cmdBool = new TCommandSetPropertyBool();
            cmdBool.TargetBool = noXP;
            cmdBool.PropertyIndice = PropertyList.IndexOf(PropertyTypeNoXP);

            cmdList.Add(cmdBool);

            return cmdList;
        }

        private void WaitInit_OnExitOnMasterOrSlaveOnly(TUnit unit)
        {
            // Let's see the ID of the artifact to generate is NOT already on
            // the avatar, if it is the case, set gold instead

            TUnit avatar = THelperAvatar.FindAvatar_IFP(unit.World);

            // The avatar may be null; the id getter receives it as it is, and the checks below
            // allow for null.
            int idArtifactToGenerate = this.UnitTemplateData.ArtifactGetter.GetArtifactId(avatar);
            TArtifact artifactToGenerate = m_RessourceLoader.GetArtifact(idArtifactToGenerate);

            int level = 0;
            if (avatar != null)
            {
                level = THelperAvatar.GetLevel(avatar);
            }

            // A unique item is replaced by gold if the avatar already owns it or if any artifact
            // unit in the world holds an instance with the same id. The world scan compares
            // against the original definition's Id even after a swap to gold, so it can only set
            // gold again.
            if (artifactToGenerate.IsUniqueForPlayer)
            {
                if (avatar != null)
                {
                    TEquipment avatarEquipment = THelperAvatar.GetEquipment(avatar);
                    if (avatarEquipment.Contains(artifactToGenerate))
                    {
                        idArtifactToGenerate = TArtifactConst.GOLD;
                    }
                }

                foreach (TUnit artifactUnit in unit.World.UnitList)
                {
                    TUnitTemplateArtifact unitTemplate = artifactUnit.UnitType as TUnitTemplateArtifact;
                    if (unitTemplate != null)
                    {
                        TArtifactInstance artifactInstance = (artifactUnit.FindProperty(PropertyTypeArtifactInstance) as TPropertyObject).ObjectValue as TArtifactInstance;
                        if (artifactInstance != null)
                        {
                            if (artifactInstance.IdArtifact == artifactToGenerate.Id)
                                idArtifactToGenerate = TArtifactConst.GOLD;
                        }
                    }
                }
            }

            // Get the artfact again in case you reset it to gold
            artifactToGenerate = m_RessourceLoader.GetArtifact(idArtifactToGenerate);


            // The instance starts from the possibly swapped id; bonuses are applied below only
            // when the definition is not unique.
            TArtifactInstance artifactInstance1 = new TArtifactInstance(idArtifactToGenerate);
            // Scaled to percent so it can be compared directly with the Percent*Quality fields.
            double rand = TUnitTemplateArtifact.RandomDoubleBetweenZeroAndOne() * 100;

            // The bands add up: with Epic 5, Rare 10, Uncommon 20, a rand of 3 is Epic, 12 is
            // Rare, 30 is Uncommon and 40 stays Common. If the sum is 100 or more, Common never
            // occurs.
            EArtifactInstanceQuality quality = EArtifactInstanceQuality.Common;
            // Unique items and gold, which is checked through the same flag, keep Common quality
            // with no bonuses.
            if (!artifactToGenerate.IsUniqueForPlayer)
            {
                if (rand < UnitTemplateData.PercentEpicQuality)
                {
                    quality = EArtifactInstanceQuality.Epic;
                }
                else if (rand < UnitTemplateData.PercentEpicQuality + UnitTemplateData.PercentRareQuality)
                {
                    quality = EArtifactInstanceQuality.Rare;
                }
                else if (rand < UnitTemplateData.PercentEpicQuality + UnitTemplateData.PercentRareQuality + UnitTemplateData.PercentUncommonQuality)
                {
                    quality = EArtifactInstanceQuality.Uncommon;
                }

                // The rare bonus is applied for the chosen quality, then an echelon bonus; each
                // call gets its own random number up to 10000000 and the arcade flag.
                artifactInstance1.IncreaseWithRandomRareBonus(artifactToGenerate, quality, TUnitTemplateArtifact.RandomIntBetweenZeroAnd(10000000), unit.World.IsArcadeMode);

                // The bound grows with avatar level. At level 25, LevelToEchelon gives 2, so the
                // bound passed is 3; with no avatar the level is 0 and the bound is 1.
                int type = TUnitTemplateArtifact.RandomIntBetweenZeroAnd(LevelToEchelon(level) + 1);
                artifactInstance1.IncreaseWithEchelon(artifactToGenerate, type, TUnitTemplateArtifact.RandomIntBetweenZeroAnd(10000000), unit.World.IsArcadeMode);
            }

            // Storing the instance here is what moves the brain off WaitInit on its next decision.
            TPropertyObject prop = unit.FindProperty(PropertyTypeArtifactInstance) as TPropertyObject;
            prop.ObjectValue = artifactInstance1;
        }

        /// <summary>
        /// Update echelon type depending on avatar level
        /// Not for personnalized Artifacts
        /// </summary>
        public static int LevelToEchelon(int avatarLevel)
        {
            // Integer division by ten, capped at 2: levels 0 to 9 give 0, 10 to 19 give 1, and 20
            // and above give 2.
            int type = avatarLevel / 10;
            if (type > 2) type = 2;
            return type;
        }

        private void PreShoot_OnExitOnMasterOrSlaveOnly(TUnit unit)
        {
            int state = this.GetState(unit);
            // State is set to 2 before the search, so the brain next picks PostShoot, whose exit
            // kills the unit whether or not any avatar took the item.
            this.SetState(unit, 2);

            // Let's see if each avatar is inside surface
            TListStruct10<TUnit> artifactActiveList = new TListStruct10<TUnit>();
            // The grid query on the circle's bounding box only gathers candidates; the exact
            // Intersect test below filters them.
            unit.World.UnitGrid.Select(m_Surface.GetBoundingBox(unit), ref artifactActiveList);
            for (int index = 0; index < artifactActiveList.Count; index++)
            {
                TUnit targetUnit = artifactActiveList[index];
                // A candidate must be alive, shootable, started, have a speed above 0, lie inside
                // the circle and be an avatar.
                if (!targetUnit.Killed &&
                    targetUnit.UnitType.IsShootable &&
                    targetUnit.Started &&
                    (targetUnit.UnitType.RetrieveSpeed(targetUnit) > 0) &&
                    m_Surface.Intersect(unit, targetUnit) &&
                    targetUnit.UnitType.IsAvatar())
                {
                    // Only one avatar can grab it
                    TArtifactInstance artifactInstance = (unit.FindProperty(PropertyTypeArtifactInstance) as TPropertyObject).ObjectValue as TArtifactInstance;

                    // A chest holding a non-gold item doesn't give it straight away: it spawns a
                    // plain artifact pickup preset with that instance, with XP allowed. Only one
                    // is spawned, for the first avatar in range.
                    if (UnitTemplateData.IsInABox && artifactInstance.IdArtifact != TArtifactConst.GOLD)
                    {
                        TUnitTemplateArtifact template1 = TODX.GetSingleton().ODXDatabase.GetObject<TUnitTemplateArtifact>("/UTV/Artifact");
                        TList<TCommandAtomicOnUnit> commands = template1.PrepareCommand(artifactInstance, false);

                        // The pickup spawns at the chest's position for the chest's people, preset
                        // with the commands built above.
                        THelperSpawnFromServer.SpawnUnit(unit.World, unit.People, unit.Position2D, new TVector2D(1.0, 0), 1.0, 0, 0, "/UTV/Artifact", null, commands, 3.0);
                        break;
                    }
                    else
                    {
                        // If this avatar cannot take the item, the loop tries the next candidate;
                        // every successful take ends the loop.
                        bool artifactHasBeenTaken = this.ArtifactTakenByAvatar(unit, artifactInstance, targetUnit);
                        if (artifactHasBeenTaken)
                        {
                            if (this.UnitTemplateData.IsPersistent)
                            {
                                // A persistent artifact is recorded as a unit not to spawn only
                                // when the taker has an avatar id above 0 and is not a test
                                // avatar; in the other cases nothing is recorded.
                                if (THelperAvatar.GetAvatarId(targetUnit) > 0)
                                {
                                    // We don't persist avatars artifacts
                                    if (!THelperAvatar.IsTest(targetUnit))
                                    {
                                        unit.World.WorldServerData.WorldPersistentData.AddUnitNotToSpawn(unit);
                                        break;
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Gives the instance to one avatar and returns true, or returns false with the equipment
        /// untouched. Gold skips CanAddToEquipment but still needs CanCraftArtifact. The equipment
        /// is replaced by a new one built by CraftArtifact and then CloneAndAddArtifact, and XP is
        /// granted unless NoXP is set on this unit.
        /// </summary>
        private bool ArtifactTakenByAvatar(TUnit unit, TArtifactInstance artifactInstance, TUnit avatarUnit)
        {
            int codeFailCraft;
            TEquipment avatarEquipment = THelperAvatar.GetEquipment(avatarUnit);
            TArtifact artifact = m_RessourceLoader.GetArtifact(artifactInstance.IdArtifact);

            if (artifact.Id == TArtifactConst.GOLD || artifact.CanAddToEquipment(artifactInstance, avatarEquipment, m_RessourceLoader))
            {
                if (avatarEquipment.CanCraftArtifact(artifact, out codeFailCraft))
                {
                    // Any artifact other than gold is passed with a count of 1.
                    int numberArtifactToTransmit = 1;
                    if (artifact.Id == TArtifactConst.GOLD)
                    {
                        if (unit.World.IsArcadeMode)
                        {
                            numberArtifactToTransmit = TUnitTemplateArtifact.RandomIntBetweenZeroAnd(20 - 1) + 1;
                        }
                        else
                        {
                            numberArtifactToTransmit = TUnitTemplateArtifact.RandomIntBetweenZeroAnd(10 - 1) + 1;
                        }
                        // The gold count is scaled by luck: a base of 10 with a luck bonus of 20
                        // gives round(10*120/100) = 12. The bonus is clamped at -30, so a base of
                        // 5 gives round(3.5) = 4 with the default round-to-even, and a count of at
                        // least 1 is enforced.
                        double luckBonus = avatarEquipment.BonusLuck(m_RessourceLoader) * TCaracteristics.BONUS_GOLD_PERCENT;
                        if (luckBonus < -30.0) luckBonus = -30.0;
                        numberArtifactToTransmit = (int)Math.Round((double)numberArtifactToTransmit * (100 + luckBonus) / (double)100);
                        if (numberArtifactToTransmit <= 0) numberArtifactToTransmit = 1;

                        // The amount of gold taken is reported through a free value and, when the
                        // people has achievement data, to the achievement engine.
                        avatarUnit.UnitType.SetFreeValue(avatarUnit, new TFreeValueGoldTaken(numberArtifactToTransmit));

                        if (avatarUnit.People.AchievementUserData != null)
                        {
                            avatarUnit.People.World.AchievementEngine.OnAvatarGoldWon(avatarUnit.People.AchievementUserData, numberArtifactToTransmit);
                        }
                    }

                    // CraftArtifact runs before the instance is added, and only the final
                    // equipment is set on the avatar.
                    TEquipment avatarEquipment2 = avatarEquipment.CraftArtifact(artifact);
                    TEquipment avatarEquipment3 = avatarEquipment2.CloneAndAddArtifact(artifactInstance, artifact, numberArtifactToTransmit);
                    THelperAvatar.SetEquipment(avatarUnit, avatarEquipment3);

                    if (artifact.XP > 0)
                    {
                        TPropertyBool propNoXP = unit.FindProperty(PropertyTypeNoXP) as TPropertyBool;
                        if (!propNoXP.BoolValue)
                        {
                            int xp = artifact.XP;

                            if (TCommandDamage.XPBonusFuncOrNull != null)
                            {
                                double bonus = TCommandDamage.XPBonusFuncOrNull(avatarUnit);
                                // The bonus is a multiplier and the result is truncated: 15 XP
                                // with a bonus of 1.5 gives 22.
                                xp = (int)((double)xp * bonus);
                            }

                            // Comparing the level before and after the XP change detects a
                            // level-up. Only then are the achievement engine and the level-up free
                            // value told, with the new level.
                            int level1 = THelperAvatar.GetLevel(avatarUnit);
                            THelperAvatar.SetAvatarXP(avatarUnit, THelperAvatar.GetAvatarXP(avatarUnit) + xp);
                            int level2 = THelperAvatar.GetLevel(avatarUnit);

                            avatarUnit.UnitType.OnXPWon(avatarUnit, xp, (level1 != level2), null);

                            if (level2 != level1)
                            {
                                if (avatarUnit.People.AchievementUserData != null)
                                {
                                    avatarUnit.People.World.AchievementEngine.OnAvatarLevelUp(avatarUnit.People.AchievementUserData, level2);
                                }
                                avatarUnit.UnitType.SetFreeValue(avatarUnit, new TFreeValueLevelUp(null, level2));
                            }
                        }
                    }

                    return true;
                }
            }
            return false;
        }

        private void PostShoot_OnExitOnMasterOrSlaveOnly(TUnit unit)
        {
            // End of the lifecycle, reached after PreShoot has set State to 2.
            unit.KillNaturalDeath(null);
        }

        public override string GetDisplayableNameOrNull(TUnit unit, IGetI18NValue getI8NValue)
        {
            TProperty prop = unit.FindProperty(this.PropertyTypeArtifactInstance);
            TArtifactInstance artifactInstance = (prop as TPropertyObject).ObjectValue as TArtifactInstance;

            // A chest holding anything but gold shows a generic chest name; gold and loose items
            // show the artifact's localized name.
            if (UnitTemplateData.IsInABox && artifactInstance.IdArtifact != TArtifactConst.GOLD)
            {
                return getI8NValue.GetI18NValue(true, "Wooden Chest");
            }

            TArtifact artifact = m_RessourceLoader.GetArtifact(artifactInstance.IdArtifact);
            return getI8NValue.GetI18NValue(artifact.IdI18NKey);
        }

        public override int GetIconImageVerOrZero(TUnit unit)
        {
            TProperty prop = unit.FindProperty(this.PropertyTypeArtifactInstance);
            TArtifactInstance artifactInstance = (prop as TPropertyObject).ObjectValue as TArtifactInstance;

            // The icon follows the same split: chests use the editor artifact icon, and everything
            // else uses the definition's image.
            if (UnitTemplateData.IsInABox && artifactInstance.IdArtifact != TArtifactConst.GOLD)
            {
                return TConst.GetSingleton().Image.Editor.ArtifactIcon;
            }

            TArtifact artifact = m_RessourceLoader.GetArtifact(artifactInstance.IdArtifact);
            return artifact.IdImageVer;
        }
    }
}
