/*
 * Builds the client-side graphics for avatar units. On the map it layers an invulnerability sign,
 * a shadow and a state-driven mobile over the base mobiles. Init binds each avatar state to a
 * function that builds that state's FX command for a given unit; skill states may also get a
 * splash-range ring. SetFreeValue turns gameplay events (XP, gold, criticals, unit FX) into
 * floating feedback at the unit's position. OnNewOrder shows warning texts, but only for orders
 * given to the local player's own avatar.
 */
using Client.CommandRendering;
using Client.Helper;
using Client.Loader;
using Client.Mobile;
using Client.View;
using Common.CommandBase;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.Unit;
using Controls;
using Player;
using Player.Helper;
using Player.UnitType;
using Loader;
using Message.Image;
using Message.Ressource;
using Message.User;
using Common.ODX;
using UnitTemplate.Common;
using UnitTemplate.UnitType;


namespace GraphicDescriptor
{
    public class TGraphicDescriptorAvatar : TGraphicDescriptorCommon<TUnitTemplateDataAvatar>
    {
        #region Methods
        /// <summary>
        /// Returns the base class's selection list as is; avatars add no selection mobiles of their
        /// own.
        /// </summary>
        public override TList<TMobile> CreateMobileListForSelection(TUnit unit, bool isEditMode, TView view)
        {
            TList<TMobile> unitMobileList = base.CreateMobileListForSelection(unit, isEditMode, view);

            return unitMobileList;
        }

        public override void CreateMobileListForMap(TUnit unit, bool isEditMode, TView view)
        {
            // The base mobiles are created first; the invulnerability sign, the shadow and the
            // state mobile are added on top of them.
            base.CreateMobileListForMap(unit, isEditMode, view);

            // Invulnerability sign
            THelperMobileAndLeefUnity.CreateInvulnerabilitySignLeef(unit, isEditMode, view);


            // Use local image (if there is one), or the map's image, (if there is one), or no image (no-one).
            if (UnitTemplateData.Shadow != null)
            {
                // The template's shadow supplies the vertical offset, scale and image; without it
                // the helper's shorter overload is used. Both calls pass false for the same flag.
                THelperMobileAndLeefUnity.CreateShadow(
                    unit, view,
                    false,
                    UnitTemplateData.Shadow.TranslateY, UnitTemplateData.Shadow.Scale, UnitTemplateData.Shadow.Image);
            }
            else
            {
                THelperMobileAndLeefUnity.CreateShadow(unit, view, false);
            }

            // The state mobile is drawn at the OVER z index and is handed this descriptor as its
            // IGetFX source. It is attached as a son of the unit's mobile for this view before
            // Launch starts it.
            var mobileWithState = new TMobileWithState(unit, (IGetFX)this, view, TLeefZIndex.OVER);
            unit.UnitClientData.MobileUnit(view).AddSon(mobileWithState);
            mobileWithState.Launch();
        }


        /// <summary>
        /// The minimap color is the owning people's RGB at full alpha 255, so a people with color
        /// (200, 30, 30) gives ARGB (255, 200, 30, 30). No minimap descriptor is produced.
        /// </summary>
        public override Common.Geom.TColor GetColorForMinimap(TUnit unit, out Common.Lib.TMinimapDescriptor minimapDescriptor)
        {
            minimapDescriptor = null; 
            return Common.Geom.TColor.FromArgb(
                255, unit.People.ColorR, unit.People.ColorG, unit.People.ColorB);
        }

        /// <summary>
        /// unitType must be a TUnitTemplateAvatar. Any other type makes the cast yield null, and
        /// the next line throws when it reads UnitTemplateData.
        /// </summary>
        public override void Init(TUnitType unitType)
        {
            base.Init(unitType);
            var unitTemplateAvatar = unitType as TUnitTemplateAvatar;
            var unitTemplateData = unitTemplateAvatar.UnitTemplateData;

            // Each registered function receives the unit, so CurrentFXSet(unit) is looked up for
            // that unit each time the FX is built, not once at Init. Rest, move and rooted states
            // reuse the set's RestFX or MoveFX.
            AddFX(unitTemplateAvatar.StateDoNothing, unit =>
                TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(unitTemplateAvatar.CurrentFXSet(unit).RestFX, (IOnFXLoaded)null).Command); // this is also the master's animation
            AddFX(unitTemplateAvatar.StateMove, unit =>
                TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(unitTemplateAvatar.CurrentFXSet(unit).MoveFX, (IOnFXLoaded)null).Command);
            // Puppet plays the move FX concurrently with the shared stunned overlay. The first
            // time it happens, it also triggers the stun tutorial, which is shown once per user
            // config.
            AddFX(unitTemplateAvatar.StatePuppet, unit =>
            {
                DrawTutorialStunDialog_IFN();
                return new TCommandConcurrent(
                    TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(unitTemplateAvatar.CurrentFXSet(unit).MoveFX, (IOnFXLoaded)null).Command,
                    TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(TConst.GetSingleton().FX.UnitStunned, (IOnFXLoaded)null).Command);
            });
            AddFX(unitTemplateAvatar.StateRooted, unit =>
                TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(unitTemplateAvatar.CurrentFXSet(unit).RestFX, (IOnFXLoaded)null).Command);
            // Mesmerized plays the rest FX concurrently with the mesmerized overlay, and it may
            // show the mesmerize tutorial once.
            AddFX(unitTemplateAvatar.StateMesmerized, unit =>
            {
                DrawTutorialMezDialog_IFN();
                return new TCommandConcurrent(
                    TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(unitTemplateAvatar.CurrentFXSet(unit).RestFX, (IOnFXLoaded)null).Command,
                    TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(TConst.GetSingleton().FX.UnitMesmerized, (IOnFXLoaded)null).Command);
            });
            // Both attack-while-moving states reuse the move FX of the current set.
            AddFX(unitTemplateAvatar.StateMoveAndAttack, unit =>
                TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(unitTemplateAvatar.CurrentFXSet(unit).MoveFX, (IOnFXLoaded)null).Command);
            AddFX(unitTemplateAvatar.StateMoveToAttack, unit =>
                TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(unitTemplateAvatar.CurrentFXSet(unit).MoveFX, (IOnFXLoaded)null).Command);

            // Shoot, artifact-use and skill states, plain and rooted, are bound to the method
            // groups below, which build their command from the unit's current weapon, artifact or
            // skill.
            AddFX(unitTemplateAvatar.StateShoot, GetShootCommand);
            AddFX(unitTemplateAvatar.StateShootRooted, GetShootCommandRooted);

            AddFX(unitTemplateAvatar.StateUseArtifact, GetUseCommand);
            AddFX(unitTemplateAvatar.StateUseArtifactRooted, GetUseCommandRooted);

            AddFX(unitTemplateAvatar.StateSkill, GetSkillCommand);
            AddFX(unitTemplateAvatar.StateSkillRooted, GetSkillCommandRooted);
        }

        /// <summary>
        /// Takes the weapon from the avatar template for this unit and pairs it with the current
        /// set's ShootFX. If the weapon is not a TWeaponCommon, the cast passes null to
        /// CreateShootCommand.
        /// </summary>
        public TCommand GetShootCommand(TUnit unit)
        {
            TUnitTemplateAvatar unitTemplateAvatar = (unit.UnitType as TUnitTemplateAvatar);
            var weapon = unitTemplateAvatar.GetWeapon(unit);
            var fxCommand = THelperShoot.CreateShootCommand(TLoaderSingleton.GetSingleton().RessourceLoader, 
                weapon as TWeaponCommon, unitTemplateAvatar.CurrentFXSet(unit).ShootFX);

            return fxCommand;
        }
        /// <summary>
        /// Rooted shooting builds its command exactly as GetShootCommand does: the same weapon
        /// lookup and the same ShootFX.
        /// </summary>
        public TCommand GetShootCommandRooted(TUnit unit)
        {
            TUnitTemplateAvatar unitTemplateAvatar = (unit.UnitType as TUnitTemplateAvatar);
            var weapon = unitTemplateAvatar.GetWeapon(unit);
            var fxCommand = THelperShoot.CreateShootCommand(TLoaderSingleton.GetSingleton().RessourceLoader,
                weapon as TWeaponCommon, unitTemplateAvatar.CurrentFXSet(unit).ShootFX);

            return fxCommand;
        }

        /// <summary>
        /// The unit's state parameter must be a TStateParamUnitAndInt whose IntValue is the
        /// artifact id. The artifact's weapon at index 0 is used, and GetWeaponOrNull may hand null
        /// on to CreateShootCommand.
        /// </summary>
        public TCommand GetUseCommand(TUnit unit)
        {
            var unitTemplateAvatar = (unit.UnitType as TUnitTemplateAvatar);
            var artifactId = (unit.State.StateParam as TStateParamUnitAndInt).IntValue;
            var artifact = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(artifactId);

            var weapon = artifact.GetWeaponOrNull(0);

            var fxCommand = THelperShoot.CreateShootCommand(TLoaderSingleton.GetSingleton().RessourceLoader, weapon as TWeaponCommon, unitTemplateAvatar.CurrentFXSet(unit).ShootFX);

            return fxCommand;
        }

        /// <summary>
        /// Rooted artifact use follows the same steps as GetUseCommand: artifact id from the state
        /// parameter, weapon 0, and the current ShootFX.
        /// </summary>
        public TCommand GetUseCommandRooted(TUnit unit)
        {
            var unitTemplateAvatar = (unit.UnitType as TUnitTemplateAvatar);
            var artifactId = (unit.State.StateParam as TStateParamUnitAndInt).IntValue;
            var artifact = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(artifactId);

            var weapon = artifact.GetWeaponOrNull(0);

            var fxCommand = THelperShoot.CreateShootCommand(TLoaderSingleton.GetSingleton().RessourceLoader, weapon as TWeaponCommon, unitTemplateAvatar.CurrentFXSet(unit).ShootFX);

            return fxCommand;
        }

        /// <summary>
        /// The base handling runs first. Then only the first matching free-value type is handled,
        /// and each branch plays its command at the unit's 2D position with the same direction,
        /// factor and scale vectors and the unit's people.
        /// </summary>
        public override void SetFreeValue(TUnit unit, TSuper freeValue)
        {
            base.SetFreeValue(unit, freeValue);

            // Example: an XP gain of 50 shows "+50" followed by the localized "XP" value. This
            // text is skipped while screenshot mode is on.
            if (freeValue is TFreeValueXPWon)
            {
                if (!THelperScreenshot.IsScreenshotMode)
                {
                    // Display a meaningful number.
                    var command = THelperFX.CreateFXForTextRising(
                        "+" + (freeValue as TFreeValueXPWon).XP + TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "XP"), 255, 255, 0, 255);

                    // Contrary to others, spirit WILL see the TExecCMDFXOnSomething. It's a text, and not a shaman FX. It doesn't matter at all.
                    unit.World.WorldClientData.PlayFX_IFP(
                        command, unit.Position2D, new TVector2D(1, 0), 1, new TVector2D(1, 1), unit.People);
                }
            }
            else if (freeValue is TFreeValueFXOnUnit)
            {
                // IdFXVer from the free value selects which FX to load and play on the unit.
                var command = TLoaderSingleton.GetSingleton().RessourceLoader.GetFX((freeValue as TFreeValueFXOnUnit).IdFXVer);

                unit.World.WorldClientData.PlayFX_IFP(
                    command, unit.Position2D, new TVector2D(1, 0), 1, new TVector2D(1, 1), unit.People);
            }
            else if (freeValue is Common.Helper.TFreeValueGoldTaken)
            {
                // A gold pickup of 12 shows "+12" rising next to the gold icon image.
                var command = THelperFX.CreateFXForTextAndImageRising(
                        "+" + (freeValue as Common.Helper.TFreeValueGoldTaken).Quantity, 255, 255, 255, 0, TConst.GetSingleton().Image.Unit.GoldIcon);

                unit.World.WorldClientData.PlayFX_IFP(
                    command, unit.Position2D, new TVector2D(1, 0), 1, new TVector2D(1, 1), unit.People);
            }
            else if (freeValue is Common.Helper.TFreeValueCritical)
            {
                // A critical hit plays the shared critical FX from the constants.
                var command = 
                    TLoaderSingleton.GetSingleton().RessourceLoader.GetFX(TConst.GetSingleton().FX.Critical);
                
                unit.World.WorldClientData.PlayFX_IFP(
                    command, unit.Position2D, new TVector2D(1, 0), 1, new TVector2D(1, 1), unit.People);
            }

        }

        /// <summary>
        /// Adds a ring to fx only when the skill has a nonzero SplashRange and the current campaign
        /// defines a nonzero SplashSkillsRangeFX; otherwise fx is returned unchanged.
        /// </summary>
        private TCommand AddRangeFX_IFN(TCommand fx, TSkill skill)
        {
            if (skill.StateOfUnit.SplashRange != 0 && TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).SplashSkillsRangeFX != 0) // add range fx.
            {
                var command = TLoaderSingleton.GetSingleton().RessourceLoader.GetFX(TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).SplashSkillsRangeFX);

                var commandScale = new TCommandScale();
                // The ring is scaled to twice the splash range, so a SplashRange of 3 ends at
                // scale 6 on both axes.
                commandScale.EndScaleX = skill.StateOfUnit.SplashRange * 2;
                commandScale.EndScaleY = skill.StateOfUnit.SplashRange * 2;

                // The scale runs before the ring FX in sequence, so the ring plays at its final
                // size.
                var commandSeq = new TCommandSequence(commandScale, command);

                var commandSub = new TCommandOnSubMobile() { Command = commandSeq };

                // The scaled ring is wrapped in a second sub-mobile command with DoNotScale and
                // DoNotRotate set.
                var commandSubWithoutRotateNorScale = new TCommandOnSubMobile() { Command = commandSub, DoNotScale = true, DoNotRotate = true };

                var commandSubFork = new TCommandFork();
                commandSubFork.Command = commandSubWithoutRotateNorScale;

                // The original FX and the forked ring are combined in parallel.
                return new TCommandParallel(fx, commandSubFork);
            }

            return fx;
        }

        /// <summary>
        /// The state parameter must be a TStateParamAll whose IntValue identifies the skill. If
        /// FindSkillOrNull returns null, the access to StateOfUnit throws.
        /// </summary>
        public TCommand GetSkillCommand(TUnit unit)
        {
            var stateParam = (unit.State.StateParam as TStateParamAll);
            var skill = unit.UnitType.FindSkillOrNull(unit, stateParam.IntValue);

            var unitTemplateAvatar = (unit.UnitType as TUnitTemplateAvatar);
            TCommand command;
            // A skill with its own state plays its own FX; any other skill reuses the avatar's
            // current ShootFX. Either way, the splash ring may be added afterwards.
            if (skill.StateOfUnit.IsSpecificState)
            {
                command = skill.StateOfUnit.GetFX(TLoaderSingleton.GetSingleton().RessourceLoader);
            }
            else
            {
                command = unitTemplateAvatar.CurrentFXSet(unit).ShootFX.GetShootFX(TLoaderSingleton.GetSingleton().RessourceLoader);
            }

            command = AddRangeFX_IFN(command, skill);

            return command;
        }


        /// <summary>
        /// Rooted skill use follows the same steps as GetSkillCommand: skill lookup, choice of FX,
        /// then the optional splash ring.
        /// </summary>
        public TCommand GetSkillCommandRooted(TUnit unit)
        {
            var stateParam = (unit.State.StateParam as TStateParamAll);
            var skill = unit.UnitType.FindSkillOrNull(unit, stateParam.IntValue);

            var unitTemplateAvatar = (unit.UnitType as TUnitTemplateAvatar);
            TCommand command;
            if (skill.StateOfUnit.IsSpecificState)
            {
                command = skill.StateOfUnit.GetFX(TLoaderSingleton.GetSingleton().RessourceLoader);
            }
            else
            {
                command = unitTemplateAvatar.CurrentFXSet(unit).ShootFX.GetShootFX(TLoaderSingleton.GetSingleton().RessourceLoader);
            }

            command = AddRangeFX_IFN(command, skill);

            return command;
        }


        #region Company

        /// <summary>
        /// Called when an order is launched for that unit, and this unit is my own.
        /// </summary>
        /// <param name="unit"></param>
        public override void OnNewOrder(TUnit unit, TOrder order)
        {
            // The base handling runs first. The warnings below are shown only when the unit
            // belongs to the people this client plays.
            base.OnNewOrder(unit, order);

            if (unit.World.WorldClientData.PeopleId == unit.People.Id)
            {
                // Only use-unit orders whose target unit exists and is an artifact reach this
                // branch.
                if (order.OrderType == Common.TAIConst.OrderUseUnit && (order as TOrderWithUnit).UnitValue != null && (order as TOrderWithUnit).UnitValue.UnitType is TUnitTemplateArtifact)
                {
                    var unitTemplateArtifact = ((order as TOrderWithUnit).UnitValue.UnitType as TUnitTemplateArtifact);
                    var artifactInstance = unitTemplateArtifact.GetArtifactInstance((order as TOrderWithUnit).UnitValue);

                    var artifact = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(artifactInstance.IdArtifact);

                    // Gold skips both checks below.
                    if (artifact.Id != Common.Avatar.TArtifactConst.GOLD)
                    {
                        // The space check applies only to artifacts that are not in a box. It is
                        // independent of the craft check, so both messages can appear for one
                        // order.
                        if (!unitTemplateArtifact.UnitTemplateData.IsInABox && !(artifact.CanAddToEquipment(artifactInstance, THelperAvatar.GetEquipment(unit), TLoaderSingleton.GetSingleton().RessourceLoader)))
                        {
                            unit.World.WorldClientData.DisplayTextMessage(
                                TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "No more space to pick-up artifacts"), TColor.Orange, (order as TOrderWithUnit).UnitValue.Position2D);
                        }

                        int artifactIdMissing;
                        // When crafting is not possible, artifactIdMissing names the artifact that
                        // is needed. Its localized name is filled into the "{0}" of the message.
                        if (!THelperAvatar.GetEquipment(unit).CanCraftArtifact(artifact, out artifactIdMissing))
                        {

                            var artifactNeeded = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(artifactIdMissing);
                            unit.World.WorldClientData.DisplayTextMessage(
                                TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "You need a {0} there",
                                    TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(
                                        artifactNeeded.IdI18NKey)),
                                TColor.Orange, (order as TOrderWithUnit).UnitValue.Position2D);
                        }

                    }

                }
                else if (order.OrderType == Common.TAIConst.OrderAttackUnitOnce || order.OrderType == Common.TAIConst.OrderAttackUnit)
                {
                    TWeapon weapon = (unit.UnitType as TUnitTemplateAvatar).GetWeapon(unit);
                    // A weapon costing 0 mana is always usable. Otherwise the current mana must
                    // reach the cost: a cost of 10 with 7 mana fails.
                    bool hasEnoughMana = weapon.ManaCost == 0 || weapon.ManaCost <= THelperMana.GetMana(unit);
                    // The friend warning is shown only when there is enough mana, because the two
                    // warnings are exclusive branches.
                    if (!hasEnoughMana && (order as TOrderWithUnit).UnitValue != null)
                    {
                        unit.World.WorldClientData.DisplayTextMessage(
                                TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Not enough Mana to use this weapon"), TColor.Orange, (order as TOrderWithUnit).UnitValue.Position2D);
                    }
                    else if ((order as TOrderWithUnit).UnitValue != null
                        && (order as TOrderWithUnit).UnitValue.People.IsTeamWith(unit.People))
                    {
                        unit.World.WorldClientData.DisplayTextMessage(
                            TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "You are hitting a friend"), TColor.Orange, (order as TOrderWithUnit).UnitValue.Position2D);
                    }
                }
            }
        }

        #endregion
        #endregion
    }
}
