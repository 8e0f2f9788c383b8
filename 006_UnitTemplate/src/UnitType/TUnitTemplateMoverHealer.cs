/*
 * Defines the template for a walking healer unit and the brain that drives it. Init registers the
 * mana properties, then creates and builds every behaviour state; the heal states get this
 * template as their source of weapon and shoot durations, and the State properties expose the
 * states to the brain. InitOnMaster installs TBrainMoverHealer, whose LaunchThink scans for
 * injured friends and nearby enemies, checks mana, rooting, puppeting and mesmerizing, and maps
 * the unit's first order to one of those states plus its parameter. Two scanner callbacks, plugged
 * into the move states, decide when a move has to be rethought.
 */
using System;
using Common;
using Common.CommandBase;
using Common.Filter;
using Common.Generic;
using Common.Geom;
using Common.Interface;
using Common.ODX;
using Common.Unit;
using Message.Interface;
using Helper = Common.Helper;

namespace UnitTemplate.UnitType
{

    /// <summary>
    /// Class for non-flying moving healer units, which can heal injured or moveTo enemy or moveTo far destination.
    /// </summary>
    public class TUnitTemplateMoverHealer : TUnitTemplateMoverBase<TUnitTemplateDataMoverHealer>,
                                            IGetWeapon,
                                            StateType.IGetShootDuration
    {
        /// <summary>
        /// State slots stay null until Init fills them; the brain reads them through the matching
        /// public properties, so Init must have run before any think.
        /// </summary>
        TStateType m_StateDoNothing;
        TStateType m_StateMove;
        TStateType m_StateMoveAndAttack;
        TStateType m_StateMoveToAttack;
        TStateType m_StateHeal;
        TStateType m_StatePuppet;
        TStateType m_StateRooted;
        TStateType m_StateMesmerized;
        /// <summary>
        /// Rooted variants exist for heal and skill so that a rooted unit can still act in place;
        /// the brain picks them whenever THelperRootMez.IsRooted is true.
        /// </summary>
        TStateType m_StateHealRooted;
        TStateType m_StateSkill;
        TStateType m_StateSkillRooted;
        /// <summary>
        /// Scanner filter shared by both scanner callbacks; it is created in each constructor so
        /// the callbacks never see it null.
        /// </summary>
        TUnitFilterInjured m_UnitFilterInjured;

        /// <summary>
        /// Do nothing but take into account speed factor modification.
        /// </summary>
        public TStateType StateDoNothing { get { return m_StateDoNothing; } }

        /// <summary>
        /// Move to a given position taking into account speed factor modification.
        /// Interrupted if rooted or puppeted or mesmerized.
        /// </summary>
        public TStateType StateMove { get { return m_StateMove; } }

        /// <summary>
        /// Move to a given position taking into account speed factor modification.
        /// Stop if best friend target found in scanner.
        /// Interrupted if rooted or puppeted or mesmerized.
        /// </summary>
        public TStateType StateMoveAndAttack { get { return m_StateMoveAndAttack; } }

        /// <summary>
        /// Move to a given position taking into account speed factor modification.
        /// Stop if a given unit gets in range.
        /// Interrupted if rooted or puppeted or mesmerized.
        /// </summary>
        public TStateType StateMoveToAttack { get { return m_StateMoveToAttack; } }

        /// <summary>
        /// Heal given unit while shooting.
        /// </summary>
        public TStateType StateHeal { get { return m_StateHeal; } }

        /// <summary>
        /// Do nothing but take into account speed factor modification.
        /// </summary>
        public TStateType StatePuppet { get { return m_StatePuppet; } }

        /// <summary>
        /// Do nothing but take into account speed factor modification.
        /// </summary>
        public TStateType StateRooted { get { return m_StateRooted; } }

        /// <summary>
        /// Do nothing but take into account speed factor modification.
        /// </summary>
        public TStateType StateMesmerized { get { return m_StateMesmerized; } }

        /// <summary>
        /// Heal given unit while shooting.
        /// </summary>
        public TStateType StateHealRooted { get { return m_StateHealRooted; } }

        /// <summary>
        /// Use a skill with possible destination, regarldless pv.
        /// </summary>
        public TStateType StateSkill { get { return m_StateSkill; } }

        /// <summary>
        /// Use a skill with possible destination, regarldless pv.
        /// </summary>
        public TStateType StateSkillRooted { get { return m_StateSkillRooted; } }

        /// <summary>
        /// Property type for unit caracteristic.
        /// </summary>
        public TPropertyTypeInt PropertyTypeMana { get { return GetPropertyInt(5); } }

        /// <summary>
        /// Property type for unit caracteristic.
        /// </summary>
        public TPropertyTypeInt PropertyTypeManaMax { get { return GetPropertyInt(6); } }

        /// <summary>
        /// Property type for unit caracteristic.
        /// </summary>
        public TPropertyTypeInt PropertyTypeManaTotalSpent { get { return GetPropertyInt(7); } }

        /// <summary>
        /// Constructor only for deserialization purpose.
        /// </summary>
        public TUnitTemplateMoverHealer() 
            : base()
        {
            // The deserialization constructor builds the filter too, because the callbacks wired
            // in Init use it whichever constructor ran.
            m_UnitFilterInjured = new TUnitFilterInjured(true);
        }

        /// <summary>
        /// Constructor for fully built object.
        /// </summary>
        public TUnitTemplateMoverHealer(TUnitTemplateDataMoverHealer data,
                                        TDictionary<int, TTimeInterval> dicoFXToTimeInterval) 
            : base(data, dicoFXToTimeInterval)
        {
            m_UnitFilterInjured = new TUnitFilterInjured(true);
        }

        //=====================================================================

        /// <summary>
        /// Retrieve max shoot radius from unit.
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="minShootRadiusOrZero"></param>
        /// <returns></returns>
        public override double RetrieveMaxShootRadius(TUnit unit, out double minShootRadiusOrZero)
        {
            // The minimum radius comes straight from the weapon and is never raised, unlike the
            // maximum below.
            minShootRadiusOrZero = UnitTemplateData.Weapon.MinShootRadius;

            // In multiplayer the reach has a floor: the larger of the weapon radius and
            // TWeapon.MIN_SHOOT_RADIUS_MULTIPLAYER wins, so a weapon shorter than that constant
            // reaches as far as the constant.
            if (unit.World.IsMultiPlayer)
            {
                return Math.Max(UnitTemplateData.Weapon.ShootRadius, TWeapon.MIN_SHOOT_RADIUS_MULTIPLAYER);
            }

            return UnitTemplateData.Weapon.ShootRadius;
        }

        //=====================================================================

        /// <summary>
        /// Init life, mana, pv.
        /// </summary>
        /// <param name="unit"></param>
        protected override void InitPVAndMana(TUnit unit)
        {
            // The base call runs first so life and PV are set up before the mana properties are
            // written.
            base.InitPVAndMana(unit);

            // Current and max mana both start at the template's Mana value.
            int init = UnitTemplateData.Mana;
            (unit.FindProperty(PropertyTypeMana) as TPropertyInt).IntValue = init;
            (unit.FindProperty(PropertyTypeManaMax) as TPropertyInt).IntValue = init;
            (unit.FindProperty(PropertyTypeManaTotalSpent) as TPropertyInt).IntValue = (unit.FindProperty(PropertyTypeLevel) as TPropertyInt).IntValue * init;
        }

        /// <summary>
        /// Init on master.
        /// </summary>
        /// <param name="ressourceLoader"></param>
        public override void Init(IRessourceLoader ressourceLoader)
        {
            // The base Init runs before anything here, since the property and state helpers used
            // below belong to the base template.
            base.Init(ressourceLoader);

            // The weapon is flagged as healing first, and only then is its XP category computed,
            // so the calculation reads the weapon in its healing form.
            UnitTemplateData.Weapon.IsHealingWeapon = true;
            UnitTemplateData.Weapon.XPCategory = UnitTemplateData.Weapon.CalculateDefaultXPCategory();

            // Healers can be selected, shot at, and are targets the AI is told to shoot at.
            IsSelectionable = true;
            IsShootable = true;
            ShouldAIShootAtIt = true;

            TODX odx = TODX.GetSingleton();

            // Mana, max mana and total spent are registered here; InitPVAndMana and GetDynamicInfo
            // read them back through the PropertyTypeMana* getters.
            AddOrReUsePropertyInt(odx, "/CommonProperty/Mana", false, "Mana");
            AddOrReUsePropertyInt(odx, "/CommonProperty/ManaMax", false, "Max Mana");
            AddOrReUsePropertyInt(odx, "/CommonProperty/ManaTotalSpent", false, "Mana Total Spent");

            AddOrReUsePropertyDouble(odx, "/CommonProperty/DateEndInvulnerability", false, "DateEndInvulnerability");

            AddOrReUsePropertyString(odx, "/CommonProperty/VariableString", false, "VariableString");

            //--- States ---

            m_StateDoNothing = AddState(odx, "Do Nothing", "Z", UnitTemplateData.RootDatabaseName + "/DoNothing", false);
            // Each state is first added by name, short code and database path, then a builder
            // configures its behaviour; a state used before Build has not been configured.
            new StateType.TStateTypeBuilderDoNothing(true, true)
                .Build(m_StateDoNothing);

            // Plain move gets no scanner callback, so scanner changes alone do not make it
            // rethink.
            m_StateMove = AddState(odx, "Move", "M", UnitTemplateData.RootDatabaseName + "/Move", false);
            new StateType.TStateTypeBuilderMove(null, UnitTemplateData.Weapon.ShootRadius)
                .Build(m_StateMove);

            // MoveAndAttack rethinks when ShouldThinkIfScannerChange_MoveAndAttack says an injured
            // friend has come into view.
            m_StateMoveAndAttack = AddState(odx, "MoveAndAttack", "MA", UnitTemplateData.RootDatabaseName + "/MoveAndAttack", false);
            new StateType.TStateTypeBuilderMove(ShouldThinkIfScannerChange_MoveAndAttack, UnitTemplateData.Weapon.ShootRadius)
                .Build(m_StateMoveAndAttack);

            // MoveToAttack rethinks when ShouldThinkIfScannerChange_MoveToAttack finds the ordered
            // target in reach or gone.
            m_StateMoveToAttack = AddState(odx, "MoveToAttack", "A", UnitTemplateData.RootDatabaseName + "/MoveToAttack", false);
            new StateType.TStateTypeBuilderMove(ShouldThinkIfScannerChange_MoveToAttack, UnitTemplateData.Weapon.ShootRadius)
                .Build(m_StateMoveToAttack);

            // Heal and HealRooted are the only states added with the last flag true. The shoot
            // builder receives this template twice, as IGetWeapon and as IGetShootDuration, so
            // healing uses GetWeapon and the HealFX pre/post durations.
            m_StateHeal = AddState(odx, "Heal", "S", UnitTemplateData.RootDatabaseName + "/Heal", true);
            new StateType.TStateTypeBuilderShoot(this, this, true)
                .Build(m_StateHeal);

            // Puppet state is what the brain returns while a puppet trajectory is set on the unit.
            m_StatePuppet = AddState(odx, "Puppet", "P", UnitTemplateData.RootDatabaseName + "/Puppet", false);
            new StateType.TStateTypeBuilderPuppet()
                .Build(m_StatePuppet);

            // Rooted reuses the do-nothing builder with the same arguments as DoNothing.
            m_StateRooted = AddState(odx, "Rooted", "R", UnitTemplateData.RootDatabaseName + "/Rooted", false);
            new StateType.TStateTypeBuilderDoNothing(true, true)
                .Build(m_StateRooted);

            // Mesmerized differs from Rooted only by the first builder argument being false.
            m_StateMesmerized = AddState(odx, "Mesmerized", "Mz", UnitTemplateData.RootDatabaseName + "/Mesmerized", false);
            new StateType.TStateTypeBuilderDoNothing(false, true)
                .Build(m_StateMesmerized);

            // Same shoot builder as Heal; the brain chooses this one when the unit is rooted.
            m_StateHealRooted = AddState(odx, "HealRooted", "Sr", UnitTemplateData.RootDatabaseName + "/HealRooted", true);
            new StateType.TStateTypeBuilderShoot(this, this, true)
                .Build(m_StateHealRooted);

            m_StateSkill = AddState(odx, "Skill", "K", UnitTemplateData.RootDatabaseName + "/Skill", false);
            // Both skill states are built from the resource loader, which is why they can only be
            // built during Init.
            new StateType.TStateTypeBuilderSkill(ressourceLoader)
                .Build(m_StateSkill);

            m_StateSkillRooted = AddState(odx, "SkillRooted", "Kr", UnitTemplateData.RootDatabaseName + "/SkillRooted", false);
            new StateType.TStateTypeBuilderSkill(ressourceLoader)
                .Build(m_StateSkillRooted);

            // Stores agility plus one on the shared weapon, so agility 2 gives 3.
            UnitTemplateData.Weapon.ShooterAgilityPlusOneOrZero = UnitTemplateData.Agility + 1;
        }

        /// <summary>
        /// Check if unit state is compliant for life recovery.
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        protected override bool DoLifeRecovery(TUnit unit)
        {
            // Life recovers only in idle or moving states; healing, skill, puppet, rooted and
            // mesmerized states stop it, and a unit with no state gets none.
            return unit.State != null &&
                (unit.State.StateType == StateDoNothing ||
                unit.State.StateType == StateMove ||
                unit.State.StateType == StateMoveAndAttack ||
                unit.State.StateType == StateMoveToAttack);
        }

        /// <summary>
        /// Check if a better unit to heal can be found in scanner.
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        bool ShouldThinkIfScannerChange_MoveAndAttack(TUnit unit)
        {
            // The unit's own template is used for state and data lookups, so the check works
            // against the unit's current type.
            TUnitTemplateMoverHealer unitType = unit.UnitType as TUnitTemplateMoverHealer;

            // While already healing the scanner is ignored, so a heal in progress is not
            // interrupted.
            if (unit.State.StateType == unitType.StateHeal ||
                unit.State.StateType == unitType.StateHealRooted)
            {
                return false;
            }
            else
            {
                // The scanner returns two candidates: a friend that can be healed now and one that
                // should be approached.
                TUnit friendUnitToHerorOrNull;
                TUnit friendUnitToMoverTowardsOrNull;
                unit.Scanner.BestFriendTargetFromScanner(unit,
                                                         m_UnitFilterInjured,
                                                         unitType.UnitTemplateData.Weapon.IsShootNotDirect,
                                                         unitType.UnitTemplateData.ReactionRadius,
                                                         out friendUnitToHerorOrNull,
                                                         out friendUnitToMoverTowardsOrNull);

                // Either candidate is reason enough to leave the move and let the brain pick the
                // heal or the new approach.
                if (friendUnitToHerorOrNull != null)
                {
                    return true;
                }

                if (friendUnitToMoverTowardsOrNull != null)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Check if a better destination can be found with a given unit as first order.
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        bool ShouldThinkIfScannerChange_MoveToAttack(TUnit unit)
        {
            // Used for MoveToAttack: the move is rethought as soon as the ordered unit can be
            // reached by the weapon.
            TUnitTemplateMoverHealer unitType = unit.UnitType as TUnitTemplateMoverHealer;

            // Only orders carrying a unit are checked; any other first order, or none, forces a
            // rethink.
            if (unit.FirstOrder != null &&
                unit.FirstOrder is TOrderWithUnit &&
                (unit.FirstOrder as TOrderWithUnit).UnitValue != null)
            {
                TUnit otherUnit = (unit.FirstOrder as TOrderWithUnit).UnitValue;
                if (otherUnit != null)
                {
                    // Without a scanner the target is treated as out of reach, so the move goes
                    // on.
                    if (unit.Scanner != null &&
                        unit.Scanner.CanShootAt(unit, otherUnit, unitType.UnitTemplateData.Weapon))
                    {
                        return true;
                    }

                    return false;
                }
                else
                {
                    return true;    // Can't find target anymore.
                }
            }
            else
            {
                // A missing or unit-less order means there is nothing to approach, so the brain
                // must decide again.
                return true;        // first order projectile without unit.
            }
        }

        //------

        /// <summary>
        /// Create the brain on master.
        /// </summary>
        public override void InitOnMaster()
        {
            // The brain only exists on the master; LaunchThink below is the code it runs.
            Brain = new TBrainMoverHealer();
        }

        /// <summary>
        /// Return a list of ordertype allowed for this type.
        /// </summary>
        /// <returns></returns>
        public override TList<TOrderType> AllowedOrderTypeList()
        {
            // Adds the eight orders handled by TBrainMoverHealer.LaunchThink to whatever the base
            // already allows.
            TList<TOrderType> result = base.AllowedOrderTypeList();

            result.Add(TAIConst.OrderMoveWithDestination);
            result.Add(TAIConst.OrderMoveAndAttackWithDestination);
            result.Add(TAIConst.OrderHealUnit);
            result.Add(TAIConst.OrderFollowUnit);
            result.Add(TAIConst.OrderAttackUnitOnce);
            result.Add(TAIConst.OrderHoldPosition);
            result.Add(TAIConst.OrderGuardPosition);
            result.Add(TAIConst.OrderSkill);

            return result;
        }

        /// <summary>
        /// Get damage, etc.
        /// </summary>
        /// <param name="unitOrNull"></param>
        /// <returns></returns>
        public override TDynamicInfo GetDynamicInfo(TUnit unitOrNull)
        {
            // Starts from the base info and appends mana, heal and level entries.
            TDynamicInfo result = base.GetDynamicInfo(unitOrNull);

            // With a live unit, mana is shown as a current/max proportion only when
            // THelperMana.HasMana is true for it.
            if (unitOrNull != null)
            {
                if (global::Common.Helper.THelperMana.HasMana(unitOrNull))
                {
                    TDynamicInfoItemProportion itemMana = new TDynamicInfoItemProportion((unitOrNull.FindProperty(PropertyTypeMana) as TPropertyInt).IntValue,
                                                                                         (unitOrNull.FindProperty(PropertyTypeManaMax) as TPropertyInt).IntValue);
                    result.AddItem(Message.Ressource.TDynamicInfoKeyConst.Mana, itemMana);
                }
            }
            else if (UnitTemplateData.Mana > 0)
            {
                TDynamicInfoItemValue itemMana = new TDynamicInfoItemValue(UnitTemplateData.Mana);
                result.AddItem(Message.Ressource.TDynamicInfoKeyConst.Mana, itemMana);
            }

            // The heal entry comes from the weapon at a factor of 1.0.
            TDynamicInfoItem itemHeal = UnitTemplateData.Weapon.GetDynamicInfo(1.0);
            result.AddItem(Message.Ressource.TDynamicInfoKeyConst.Heal, itemHeal);

            AddDynamicInfoForLevel_IFN(unitOrNull, result);
            return result;
        }

        /// <summary>
        /// Return weapon.
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        public TWeapon GetWeapon(TUnit unit)
        {
            // Every unit of this type shares the template's single weapon, whatever unit is
            // passed.
            return UnitTemplateData.Weapon;
        }

        /// <summary>
        /// Return xp category.
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        protected override TWeaponXPCategory GetWeaponXPCategoryOrNull(TUnit unit)
        {
            // The category read here is the one computed in Init after the weapon was flagged as
            // healing.
            return GetWeapon(unit).XPCategory;
        }

        /// <summary>
        /// Return shoot duration before damage applied.
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        public double GetDurationPreShoot(TUnit unit)
        {
            // Pre- and post-shoot durations come from HealFX timings in DicoFXToTimeInterval, the
            // map passed to the constructor; the heal states call these through IGetShootDuration.
            return UnitTemplateData.HealFX.DurationPreShoot(DicoFXToTimeInterval);
        }

        /// <summary>
        /// Return shoot duration after damage applied.
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        public double GetDurationPostShoot(TUnit unit)
        {
            return UnitTemplateData.HealFX.DurationPostShoot(DicoFXToTimeInterval);
        }

        //---

        /// <summary>
        /// True if unit should periodically retrieve friend unit for think purpose.
        /// </summary>
        /// <returns></returns>
        public override bool ShouldScanFriendUnits(TUnit unit)
        {
            // Always true, because every heal decision depends on the scanner knowing nearby
            // friends.
            return true;
        }
    }

    //=========================================================================

    /// <summary>
    /// This brain is made to make the unit flee when it is followed by a slower unit.
    /// </summary>
    public class TBrainMoverHealer : TBrainMoverBase
    {
        /// <summary>
        /// The brain keeps its own injured filter, separate from the template's, and passes it to
        /// the friend scan in LaunchThink.
        /// </summary>
        TUnitFilterInjured m_UnitFilterInjured;

        /// <summary>
        /// Constructor;
        /// </summary>
        public TBrainMoverHealer()
            : base()
        {
            // Created in the constructor so LaunchThink can rely on it from the first think.
            m_UnitFilterInjured = new TUnitFilterInjured(true);
        }

        /// <summary>
        /// Decide if unit is in a defensive formation to prevent moving away.
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="unitIShouldFleeFromOrNull"></param>
        /// <returns></returns>
        bool ShouldWaitInsteadOfMove(TUnit unit, TUnit unitIShouldFleeFromOrNull)
        {
            // Used by ShouldWaitInsteadOfMove to hold the average position of the moving,
            // non-healer members of the unit's order group.
            TVector2D averagedFormationCenter = TVector2D.Zero;
            int nbUnit = 0;

            // Waiting is only considered for player units that have an order shared with other
            // units and an enemy to worry about; in every other case the result is false.
            if (unit.FirstOrder != null &&
                unit.People.IsPlayer &&
                unitIShouldFleeFromOrNull != null &&
                unit.FirstOrder.OtherUnitInOrderGroupOrNull != null)
            {
                // Travel direction defaults to the unit's facing and is replaced by the offset to
                // the destination when the order has one.
                TVector2D destination = unit.Orientation2D;

                if (unit.FirstOrder is TOrderWithDestination)
                {
                    TVector2D dest = (unit.FirstOrder as TOrderWithDestination).Destination;
                    destination = dest.Remove(unit.Position2D);
                };

                foreach (TUnit otherUnit in unit.FirstOrder.OtherUnitInOrderGroupOrNull)
                {

                    // Other healers and units that cannot move (speed 0 or less) are left out, so
                    // the pack centre reflects the fighting group.
                    if (!(otherUnit.UnitType is TUnitTemplateMoverHealer) &&
                        otherUnit.UnitType.RetrieveSpeed(otherUnit) > 0.0)
                    {
                        averagedFormationCenter = averagedFormationCenter.Add(otherUnit.Position2D);
                        averagedFormationCenter.Add(otherUnit.Orientation2D);
                        nbUnit++;
                    }
                }

                // Dividing by the count turns the sum into an average; the check on nbUnit keeps
                // an empty group from being divided by zero.
                if (nbUnit > 0)
                {
                    averagedFormationCenter = averagedFormationCenter.Multiply(1.0 / nbUnit);
                    averagedFormationCenter.Multiply(1.0 / nbUnit);
                }

                if (nbUnit > 0)
                {
                    TVector2D fromUnitToPack = averagedFormationCenter.Remove(unit.Position2D);
                    // A negative scalar product means the pack lies behind the unit relative to
                    // its travel direction. Example: unit at (0,0), destination (10,0), pack at
                    // (-5,0) gives -50.
                    if (fromUnitToPack.Multiply(destination) < 0.0)
                    {
                        TVector2D unitToFlee = unitIShouldFleeFromOrNull.Position2D;
                        // Then the unit waits only if the threat is ahead: an enemy at (3,0) gives
                        // 30, which is positive, so the healer stays with the pack instead of
                        // walking into it.
                        return (unitToFlee.Remove(unit.Position2D)).Multiply(destination) > 0.0;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// To implement a particular TBrain.
        /// Launch think, using attribute from the already fully built unit.
        /// Unit must be in alive state and can't be talking.
        /// Action might occur in unit to initiate correct state,
        /// orderAIType cursor updated,
        /// ThinkStateParam to execute built and ready to be thrown on the unit.
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="stateParam"></param>
        protected override TStateType LaunchThink(TUnit unit, out TStateParam stateParam)
        {
            // The cast assumes this brain is only installed on TUnitTemplateMoverHealer, which
            // InitOnMaster does.
            TUnitTemplateMoverHealer unitType = unit.UnitType as TUnitTemplateMoverHealer;

            //---
            // Always stop if has to stop.
            // Not DoNothing because rooted or component added. If move to order, can't continue.
            KillMoveOrder_IFN(unit);

            //--- Retrieve friend to heroor or to go to.
            TUnit friendUnitToHerorOrNull = null;
            // All four targets start null so that, without a scanner, every branch below sees no
            // friend and no enemy.
            TUnit friendUnitToMoveTowardsOrNull = null;
            TUnit enemyUnitToFleeFromOrNull = null;
            TUnit enemyUnitToShootAtOrNull = null;
            if (unit.Scanner != null)
            {
                // Finds a friend to heal right now and, if none is in reach, a friend to walk
                // towards, both within the reaction radius.
                unit.Scanner.BestFriendTargetFromScanner(unit,
                                                         m_UnitFilterInjured,
                                                         unitType.UnitTemplateData.Weapon.IsShootNotDirect,
                                                         unitType.UnitTemplateData.ReactionRadius,
                                                         out friendUnitToHerorOrNull,
                                                         out friendUnitToMoveTowardsOrNull);

                // The enemy scan uses the heal weapon and reaction radius and may return a unit to
                // flee from and one to shoot at.
                unit.Scanner.BestEnemyTargetFromScanner(unit,
                                                        unitType.UnitTemplateData.Weapon,
                                                        unitType.UnitTemplateData.ReactionRadius,
                                                        out enemyUnitToFleeFromOrNull,
                                                        out enemyUnitToShootAtOrNull);

                // When no dedicated flee target exists, the shoot target is treated as the threat
                // instead.
                if (enemyUnitToFleeFromOrNull == null)
                {
                    enemyUnitToFleeFromOrNull = enemyUnitToShootAtOrNull;
                }

                // A threat is dropped when it is more than one unit beyond its own max shoot
                // radius. Example: radius 5, distance 6.5 is above 6, so the healer does not flee.
                if (enemyUnitToFleeFromOrNull != null)
                {
                    double minShootRadiusOrZero;
                    double maxShootRadius = enemyUnitToFleeFromOrNull.UnitType.RetrieveMaxShootRadius(enemyUnitToFleeFromOrNull, out minShootRadiusOrZero);
                    if (maxShootRadius + 1.0 < global::Common.Helper.THelperGeom.Distance2D(unit.Position2D, enemyUnitToFleeFromOrNull.Position2D))
                    {
                        enemyUnitToFleeFromOrNull = null;
                    }
                }
            }

            //---
            bool hasMana = global::Common.Helper.THelperMana.GetMana(unit) >= unitType.UnitTemplateData.Weapon.ManaCost;
            // Both flags are worked out once, before the state checks, and then reused by every
            // order branch.
            bool shouldWaitInsteadOfMove = ShouldWaitInsteadOfMove(unit, enemyUnitToFleeFromOrNull);

            // Falling?
            if (unit.PuppetTrajectory != null)
            {
                stateParam = null;
                // A puppet trajectory overrides every order and target, so it is checked first.
                return unitType.StatePuppet;
            }

            // Mesmerized?
            if (global::Common.Helper.THelperRootMez.IsMesmerized(unit))
            {
                stateParam = null;
                // Mesmerize is checked next and also overrides all orders.
                return unitType.StateMesmerized;
            }

            //---
            // No first Order.
            if (unit.FirstOrder == null ||
                unit.FirstOrder.OrderType == TAIConst.OrderFollowUnit)
            {
                // The follow target stays null with no order, which makes
                // LaunchThinkNothingOrFollowUnit idle instead of following.
                TUnit otherUnitToFollow = null;
                if (unit.FirstOrder != null &&
                    unit.FirstOrder.OrderType == TAIConst.OrderFollowUnit)
                {
                    TOrderWithUnit order = unit.FirstOrder as TOrderWithUnit;
                    otherUnitToFollow = order.UnitValue;
                }

                // Priority without an order or while following: heal a friend in reach, walk to a
                // friend, flee (AI only), heal itself, then idle or follow.
                if (friendUnitToHerorOrNull != null)
                {
                    if (hasMana)
                    {
                        if (global::Common.Helper.THelperRootMez.IsRooted(unit))
                        {
                            stateParam = new TStateParamUnit(friendUnitToHerorOrNull);
                            return unitType.StateHealRooted;
                        }
                        else
                        {
                            stateParam = new TStateParamUnit(friendUnitToHerorOrNull);
                            return unitType.StateHeal;
                        }
                    }
                    else
                    {
                        // Out of mana with a friend in reach, the unit falls back to idle or
                        // follow rather than moving to other targets.
                        return LaunchThinkNothingOrFollowUnit(unit, otherUnitToFollow, unitType.StateDoNothing, unitType.StateMove, unitType.StateRooted, out stateParam);
                    }
                }
                else if (friendUnitToMoveTowardsOrNull != null)
                {
                    // Approaching a friend uses MoveAndAttack, so the scanner callback can switch
                    // to healing once the friend is in reach.
                    return LaunchThinkGoTo(unit, friendUnitToMoveTowardsOrNull, unitType.StateMoveAndAttack, unitType.StateRooted, out stateParam);
                }
                else if (enemyUnitToFleeFromOrNull != null &&
                         !unit.People.IsPlayer)
                {
                    return LaunchThinkFleeFrom(unit, enemyUnitToFleeFromOrNull, unitType.StateMove, unitType.StateRooted, out stateParam);
                }
                else if (hasMana &&
                         m_UnitFilterInjured.KeepUnit(unit))
                {
                    if (global::Common.Helper.THelperRootMez.IsRooted(unit))
                    {
                        stateParam = new TStateParamUnit(unit);
                        return unitType.StateHealRooted;
                    }
                    else
                    {
                        stateParam = new TStateParamUnit(unit);
                        return unitType.StateHeal;
                    }
                }
                else
                {
                    return LaunchThinkNothingOrFollowUnit(unit, otherUnitToFollow, unitType.StateDoNothing, unitType.StateMove, unitType.StateRooted, out stateParam);
                }
            }

            //---
            else if (unit.FirstOrder.OrderType == TAIConst.OrderMoveAndAttackWithDestination ||
                     unit.FirstOrder.OrderType == TAIConst.OrderGuardPosition)
            {
                if (unit.FirstOrder.OrderType == TAIConst.OrderGuardPosition)
                {
                    // The guard-radius filter applies to player units, or to AI units above half
                    // their PV; a weaker AI unit keeps every candidate.
                    if (unit.People.IsPlayer || global::Common.Helper.THelperPV.GetPVProportion(unit) > 0.5)
                    {
                        TVector2D guardDestination = (unit.FirstOrder as TOrderWithDestination).Destination;

                        // A candidate is dropped only when it is both beyond twice the reaction
                        // radius from the guard point and beyond half of it from the healer. With
                        // radius 10, a friend 25 from the point and 6 from the healer is dropped;
                        // at 4 from the healer it is kept.
                        if (friendUnitToHerorOrNull != null &&
                            global::Common.Helper.THelperGeom.Distance2D(friendUnitToHerorOrNull.Position2D, guardDestination) > 2.0 * unitType.UnitTemplateData.ReactionRadius &&
                            global::Common.Helper.THelperGeom.Distance2D(friendUnitToHerorOrNull.Position2D, unit.Position2D) > 0.5 * unitType.UnitTemplateData.ReactionRadius) // not too far in groupe
                        {
                            friendUnitToHerorOrNull = null;
                        }

                        if (friendUnitToMoveTowardsOrNull != null &&
                            global::Common.Helper.THelperGeom.Distance2D(friendUnitToMoveTowardsOrNull.Position2D, guardDestination) > 2.0 * unitType.UnitTemplateData.ReactionRadius &&
                            global::Common.Helper.THelperGeom.Distance2D(friendUnitToMoveTowardsOrNull.Position2D, unit.Position2D) > 0.5 * unitType.UnitTemplateData.ReactionRadius) // not too far in groupe
                        {
                            friendUnitToMoveTowardsOrNull = null;
                        }
                    }
                }

                if (friendUnitToHerorOrNull != null)
                {
                    if (hasMana)
                    {
                        if (global::Common.Helper.THelperRootMez.IsRooted(unit))
                        {
                            stateParam = new TStateParamUnit(friendUnitToHerorOrNull);
                            return unitType.StateHealRooted;
                        }
                        else
                        {
                            stateParam = new TStateParamUnit(friendUnitToHerorOrNull);
                            return unitType.StateHeal;
                        }
                    }
                    else
                    {
                        // In order branches an out-of-mana healer just idles, unlike the no-order
                        // branch which may follow.
                        return LaunchThinkNothing(unit, unitType.StateDoNothing, unitType.StateRooted, out stateParam);
                    }
                }
                else if (friendUnitToMoveTowardsOrNull != null &&
                         !shouldWaitInsteadOfMove)
                {
                    return LaunchThinkGoTo(unit, friendUnitToMoveTowardsOrNull, unitType.StateMoveAndAttack, unitType.StateRooted, out stateParam);
                }
                else if (enemyUnitToFleeFromOrNull != null &&
                         !unit.People.IsPlayer)
                {
                    return LaunchThinkFleeFrom(unit, enemyUnitToFleeFromOrNull, unitType.StateMove, unitType.StateRooted, out stateParam);
                }
                else if (shouldWaitInsteadOfMove)
                {
                    return LaunchThinkNothing(unit, unitType.StateDoNothing, unitType.StateRooted, out stateParam);
                }
                else
                {
                    TOrderWithDestination order = unit.FirstOrder as TOrderWithDestination;
                    // Within 0.2 of the destination the unit counts as arrived and idles instead
                    // of issuing another move.
                    if (global::Common.Helper.THelperGeom.Distance2D(unit.Position2D, order.Destination) < 0.2)
                    {
                        return LaunchThinkNothing(unit, unitType.StateDoNothing, unitType.StateRooted, out stateParam);
                    }
                    else
                    {
                        return LaunchThinkGoTo(unit, order.Destination, unitType.StateMoveAndAttack, unitType.StateRooted, out stateParam);
                    }
                }
            }

            //---
            else if (unit.FirstOrder.OrderType == TAIConst.OrderHealUnit ||
                     unit.FirstOrder.OrderType == TAIConst.OrderAttackUnitOnce)
            {
                // The cast assumes both order types carry a unit.
                TUnit otherUnit = (unit.FirstOrder as TOrderWithUnit).UnitValue;

                if (unit.Scanner != null &&
                    unit.Scanner.CanShootAt(unit, otherUnit, unitType.UnitTemplateData.Weapon))
                {
                    // HealUnit only casts while the target is still injured; AttackUnitOnce casts
                    // regardless of the target's health.
                    if (m_UnitFilterInjured.KeepUnit(otherUnit) ||
                        unit.FirstOrder.OrderType == TAIConst.OrderAttackUnitOnce)
                    {
                        if (hasMana)
                        {
                            if (global::Common.Helper.THelperRootMez.IsRooted(unit))
                            {
                                stateParam = new TStateParamUnit(otherUnit);
                                return unitType.StateHealRooted;
                            }
                            else
                            {
                                stateParam = new TStateParamUnit(otherUnit);
                                return unitType.StateHeal;
                            }
                        }
                        else
                        {
                            return LaunchThinkNothing(unit, unitType.StateDoNothing, unitType.StateRooted, out stateParam);
                        }
                    }
                    else
                    {
                        // In reach but no longer injured, the healer idles next to the target.
                        return LaunchThinkNothing(unit, unitType.StateDoNothing, unitType.StateRooted, out stateParam);
                    }
                }
                else if (!shouldWaitInsteadOfMove)
                {
                    // Out of reach, the unit walks with MoveToAttack, whose callback stops the
                    // move once the target becomes reachable.
                    return LaunchThinkGoTo(unit, otherUnit, unitType.StateMoveToAttack, unitType.StateRooted, out stateParam);
                }
                else
                {
                    return LaunchThinkNothing(unit, unitType.StateDoNothing, unitType.StateRooted, out stateParam);
                }
            }

            //---
            else if (unit.FirstOrder.OrderType == TAIConst.OrderHoldPosition)
            {
                // Hold position never moves: it heals a friend already in reach or idles.
                if (friendUnitToHerorOrNull != null)
                {
                    if (hasMana)
                    {
                        if (global::Common.Helper.THelperRootMez.IsRooted(unit))
                        {
                            stateParam = new TStateParamUnit(friendUnitToHerorOrNull);
                            return unitType.StateHealRooted;
                        }
                        else
                        {
                            stateParam = new TStateParamUnit(friendUnitToHerorOrNull);
                            return unitType.StateHeal;
                        }
                    }
                    else
                    {
                        return LaunchThinkNothing(unit, unitType.StateDoNothing, unitType.StateRooted, out stateParam);
                    }
                }
                else
                {
                    return LaunchThinkNothing(unit, unitType.StateDoNothing, unitType.StateRooted, out stateParam);
                }
            }
            else if (unit.FirstOrder.OrderType == TAIConst.OrderSkill)
            {
                TOrderWithAll orderWithAll = unit.FirstOrder as TOrderWithAll;
                // The skill is looked up by the integer carried in the order.
                TSkill skill = unit.UnitType.FindSkillOrNull(unit, orderWithAll.IntValue);
                // Skills that do not ask for a specific unit state make the healer idle here.
                if (skill.StateOfUnit.IsSpecificState)
                {
                    // When the skill needs range and the target position is farther than
                    // RangeToTarget, the unit first walks there; once within range, the next think
                    // reaches the skill state.
                    if (skill.TargetType.IsRangeNecessary &&
                        global::Common.Helper.THelperGeom.Distance2D(unit.Position2D, skill.CurrentTargetPosition(unit, orderWithAll)) > skill.TargetType.RangeToTarget)
                    {
                        return LaunchThinkGoTo(unit, skill.CurrentTargetPosition(unit, orderWithAll), unitType.StateMoveToAttack, unitType.StateRooted, out stateParam);
                    }
                    else
                    {
                        if (global::Common.Helper.THelperRootMez.IsRooted(unit))
                        {
                            // The skill state gets the order's unit, integer and destination
                            // together in one parameter.
                            stateParam = new TStateParamAll(orderWithAll.UnitValue, orderWithAll.IntValue, orderWithAll.Destination);
                            return unitType.StateSkillRooted;
                        }
                        else
                        {
                            stateParam = new TStateParamAll(orderWithAll.UnitValue, orderWithAll.IntValue, orderWithAll.Destination);
                            return unitType.StateSkill;
                        }
                    }
                }
                else
                {
                    return LaunchThinkNothing(unit, unitType.StateDoNothing, unitType.StateRooted, out stateParam);
                }
            }
            else
            {
                // Any other order, such as a plain move, is read as a destination order and
                // followed with StateMove unless the unit should wait with its pack.
                if (!shouldWaitInsteadOfMove)
                {
                    TOrderWithDestination order = unit.FirstOrder as TOrderWithDestination;
                    return LaunchThinkGoTo(unit, order.Destination, unitType.StateMove, unitType.StateRooted, out stateParam);
                }
                else
                {
                    return LaunchThinkNothing(unit, unitType.StateDoNothing, unitType.StateRooted, out stateParam);
                }
            }
        }
    }
}
