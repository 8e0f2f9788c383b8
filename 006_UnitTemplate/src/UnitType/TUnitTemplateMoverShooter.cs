/*
 * Defines the unit type for mover-shooters. Init registers the mana and other properties, then
 * creates eleven states, each configured by its own builder. InitOnMaster installs
 * TBrainMoverShooter, which returns those states through the public properties, so Init must run
 * before any thinking. Two scanner callbacks decide when the moving states re-think. The type also
 * supplies the weapon, with a skill's changes applied to a copy, the mana and weapon display info,
 * and shot timings taken from ShootFX.
 */
using System.Linq;
using Common;
using Common.CommandBase;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.ODX;
using Common.Unit;
using Message.Interface;
using Message.Ressource;
using Message.Unit;
using System;
using UnitTemplate.StateType;

namespace UnitTemplate.UnitType {

public class TUnitTemplateMoverShooter : TUnitTemplateMoverBase<TUnitTemplateDataMoverShooter>, IGetWeapon, IGetShootDuration {

    /// <summary>
    /// All state fields are null until Init assigns them. The brain and DoLifeRecovery compare
    /// against them.
    /// </summary>
    TStateType m_StateDoNothing;
    TStateType m_StateMove;
    TStateType m_StateMoveAndAttack;
    TStateType m_StateMoveToAttack;
    TStateType m_StateShoot;
    TStateType m_StatePuppet;
    TStateType m_StateRooted;
    TStateType m_StateMesmerized;
    TStateType m_StateShootRooted;
    TStateType m_StateSkill;
    TStateType m_StateSkillRooted;

    public TStateType StateDoNothing { get { return m_StateDoNothing; } }
    public TStateType StateMove { get { return m_StateMove; } }
    public TStateType StateMoveAndAttack { get { return m_StateMoveAndAttack; } }
    public TStateType StateMoveToAttack { get { return m_StateMoveToAttack; } }
    public TStateType StateShoot { get { return m_StateShoot; } }
    public TStateType StatePuppet { get { return m_StatePuppet; } }
    public TStateType StateRooted { get { return m_StateRooted; } }
    public TStateType StateMesmerized { get { return m_StateMesmerized; } }
    public TStateType StateShootRooted { get { return m_StateShootRooted; } }
    public TStateType StateSkill { get { return m_StateSkill; } }
    public TStateType StateSkillRooted { get { return m_StateSkillRooted; } }

    /// <summary>
    /// Both mana properties are fetched by position. InitPVAndMana and GetDynamicInfo read and
    /// write mana through them.
    /// </summary>
    public TPropertyTypeInt PropertyTypeMana { get { return GetPropertyInt(5); } }
    public TPropertyTypeInt PropertyTypeManaMax { get { return GetPropertyInt(6);} }

    public TUnitTemplateMoverShooter() {
    }

    public TUnitTemplateMoverShooter(TUnitTemplateDataMoverShooter data,
        TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
        : base(data, dicoFXToTimeInterval) {
    }

    /// <summary>
    /// Example: in multiplayer, a ShootRadius below TWeapon.MIN_SHOOT_RADIUS_MULTIPLAYER is raised
    /// to that constant. The minimum radius is never adjusted.
    /// </summary>
    public override double RetrieveMaxShootRadius(TUnit unit, out double minShootRadiusOrZero) {
        // Important -- Multiplayer units need more suporting for
        // "chasing" units quickly moving away.
        // Cf. TWeapon.MIN_SHOOT_RADIUS_MULTIPLAYER
        minShootRadiusOrZero = UnitTemplateData.Weapon.MinShootRadius;
        if (unit.World.IsMultiPlayer) {
            return Math.Max(UnitTemplateData.Weapon.ShootRadius, TWeapon.MIN_SHOOT_RADIUS_MULTIPLAYER);
        }
        return UnitTemplateData.Weapon.ShootRadius;
    }

    /// <summary>
    /// Current and maximum mana both start at the template's Mana value, so the unit begins full.
    /// </summary>
    protected override void InitPVAndMana(TUnit unit) {
        base.InitPVAndMana(unit);
        int _mana = UnitTemplateData.Mana;
        ((TPropertyInt)unit.FindProperty(PropertyTypeMana)).IntValue = _mana;
        ((TPropertyInt)unit.FindProperty(PropertyTypeManaMax)).IntValue = _mana;
    }

    public override void Init(IRessourceLoader ressourceLoader) {
        base.Init(ressourceLoader);

        // The XP category is recomputed from the weapon on every Init, overwriting any earlier
        // value.
        UnitTemplateData.Weapon.XPCategory = UnitTemplateData.Weapon.CalculateDefaultXPCategory();

        TODX _props = TODX.GetSingleton();

        // These properties are added or reused before any state is created.
        AddOrReUsePropertyInt(_props, "/CommonProperty/Mana", false, "Mana");
        AddOrReUsePropertyInt(_props, "/CommonProperty/ManaMax", false, "Max Mana");
        AddOrReUsePropertyDouble(_props, "/CommonProperty/DateEndInvulnerability", false, "DateEndInvulnerability");
        AddOrReUsePropertyString(_props, "/CommonProperty/VariableString", false, "VariableString");

        // sub DoNothing
        m_StateDoNothing = AddState(_props, "Do Nothing", "Z",
            UnitTemplateData.RootDatabaseName+"/DoNothing", false);
        // Do Nothing and Rooted use the same builder arguments, while Mesmerized passes false as
        // the first argument.
        new TStateTypeBuilderDoNothing(true, true).Build(m_StateDoNothing);

        // sub Move
        m_StateMove = AddState(_props, "Move", "M",
            UnitTemplateData.RootDatabaseName + "/Move", false);
        // Move gets no scanner callback, unlike MoveAndAttack and MoveToAttack, which pass the
        // callbacks below. All three receive the weapon's ShootRadius.
        new TStateTypeBuilderMove(null, UnitTemplateData.Weapon.ShootRadius)
            .Build(m_StateMove);

        // sub MoveAndAttack
        m_StateMoveAndAttack = AddState(_props, "MoveAndAttack", "MA",
            UnitTemplateData.RootDatabaseName + "/MoveAndAttack", false);
        new TStateTypeBuilderMove(ShouldThinkIfScannerChange_MoveAndAttack, UnitTemplateData.Weapon.ShootRadius)
            .Build(m_StateMoveAndAttack);

        // sub Chase
        m_StateMoveToAttack = AddState(_props, "MoveToAttack", "A",
            UnitTemplateData.RootDatabaseName+"/MoveToAttack", false);
        new TStateTypeBuilderMove(
            ShouldThinkIfScannerChange_MoveToAttack, UnitTemplateData.Weapon.ShootRadius).Build(m_StateMoveToAttack);

        // sub Shoot
        m_StateShoot = AddState(_props, "Shoot", "S",
            UnitTemplateData.RootDatabaseName+"/Shoot", true);
        // Both this type and its data are passed in: the first as IGetWeapon and the second as
        // IGetShootDuration. Shoot and ShootRooted are the only states registered with true as the
        // last AddState argument.
        new TStateTypeBuilderShoot(this, this, true).Build(m_StateShoot);

        // sub Puppet
        m_StatePuppet = AddState(_props, "Puppet", "P",
            UnitTemplateData.RootDatabaseName + "/Puppet", false);
        new TStateTypeBuilderPuppet().Build(m_StatePuppet);

        // sub Rooted
        m_StateRooted = AddState(_props, "Rooted", "R",
            UnitTemplateData.RootDatabaseName + "/Rooted", false);
        new TStateTypeBuilderDoNothing(true, true).Build(m_StateRooted);

        // sub Mesmerized
        m_StateMesmerized = AddState(_props, "Mesmerized", "Mz",
            UnitTemplateData.RootDatabaseName + "/Mesmerized", false);
        new TStateTypeBuilderDoNothing(false, true).Build(m_StateMesmerized);

        // sub ShootRooted
        m_StateShootRooted = AddState(_props, "ShootRooted", "Sr",
            UnitTemplateData.RootDatabaseName + "/ShootRooted", true);
        new TStateTypeBuilderShoot(this, this, true).Build(m_StateShootRooted);
        // sub Skill
        m_StateSkill = AddState(_props, "Skill", "K",
            UnitTemplateData.RootDatabaseName + "/Skill", false);
        // Skill and SkillRooted are built identically with the resource loader. The brain alone
        // decides which one a rooted unit gets.
        new TStateTypeBuilderSkill(ressourceLoader).Build(m_StateSkill);
        // sub SkillRooted
        m_StateSkillRooted = AddState(_props, "SkillRooted", "Kr",
            UnitTemplateData.RootDatabaseName + "/SkillRooted", false);
        new TStateTypeBuilderSkill(ressourceLoader).Build(m_StateSkillRooted);

        // Example: Agility 2 stores 3 on the weapon.
        UnitTemplateData.Weapon.ShooterAgilityPlusOneOrZero = UnitTemplateData.Agility + 1;
    }

    /// <summary>
    /// Life recovers only while idle or in one of the three moving states. It does not recover
    /// while shooting, rooted, mesmerized, puppeted, using a skill, or with no state at all.
    /// </summary>
    protected override bool DoLifeRecovery(TUnit unit) {
        return ((unit.State != null && (
                unit.State.StateType == m_StateDoNothing ||
                unit.State.StateType == m_StateMove ||
                unit.State.StateType == m_StateMoveAndAttack ||
                unit.State.StateType == m_StateMoveToAttack)));
    }

    /// <summary>
    /// Callback for MoveAndAttack. It never asks for a re-think while a shoot state is active, and
    /// otherwise asks for one as soon as the scanner finds either a shootable or a fallback target.
    /// </summary>
    bool ShouldThinkIfScannerChange_MoveAndAttack(TUnit unit) {
        TUnitTemplateMoverShooter _unitType = unit.UnitType as TUnitTemplateMoverShooter;
        if ((unit.State.StateType == _unitType.StateShoot || unit.State.StateType == _unitType.StateShootRooted))
        {
            return false;
        }
        TUnit _best, _bestDestruct;
        unit.Scanner.BestEnemyTargetFromScanner(unit, _unitType.UnitTemplateData.Weapon,
                    _unitType.UnitTemplateData.ReactionRadius, out _best, out _bestDestruct);
        if (_best != null) {
            return true;
        }
        if (_bestDestruct != null) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Callback for MoveToAttack. With a unit target in the first order, it re-thinks only once the
    /// scanner can shoot that target, so the chase goes on while the target is out of reach.
    /// Without such a target, it always asks to re-think.
    /// </summary>
    bool ShouldThinkIfScannerChange_MoveToAttack(TUnit unit) {
        TUnitTemplateMoverShooter _unitType = unit.UnitType as TUnitTemplateMoverShooter;
        if (unit.FirstOrder != null && unit.FirstOrder is TOrderWithUnit
            && ((unit.FirstOrder as TOrderWithUnit).UnitValue != null)) {
            TUnit _enemyUnit = (unit.FirstOrder as TOrderWithUnit).UnitValue;
            if (_enemyUnit != null) {
                if (unit.Scanner != null && unit.Scanner.CanShootAt(unit, _enemyUnit, _unitType.UnitTemplateData.Weapon)) {
                    return true;
                }
                return false;
            }
            return true;
        }
        return true;
    }

    public override void InitOnMaster() {
        // creation brain
        Brain = new TBrainMoverShooter();
    }

    /// <summary>
    /// Adds eight order types to the base list, matching the cases dispatched by
    /// TBrainMoverShooter.LaunchThink.
    /// </summary>
    public override TList<TOrderType> AllowedOrderTypeList() {
        TList<TOrderType> _list = base.AllowedOrderTypeList();
        _list.Add(TAIConst.OrderMoveWithDestination);
        _list.Add(TAIConst.OrderMoveAndAttackWithDestination);
        _list.Add(TAIConst.OrderAttackUnit);
        _list.Add(TAIConst.OrderAttackUnitOnce);
        _list.Add(TAIConst.OrderHoldPosition);
        _list.Add(TAIConst.OrderGuardPosition);
        _list.Add(TAIConst.OrderSkill);
        _list.Add(TAIConst.OrderFollowUnit);
        return _list;
    }

    /// <summary>
    /// With a unit that has mana, shows current against maximum mana. Without a unit, shows the
    /// template's Mana only when it is positive. The weapon entry is always added under its XP
    /// category key with a factor of 1.0.
    /// </summary>
    public override TDynamicInfo GetDynamicInfo(TUnit unitOrNull) {
        TDynamicInfo _res = base.GetDynamicInfo(unitOrNull);
        if (unitOrNull != null) {
            if (THelperMana.HasMana(unitOrNull)) {
            TDynamicInfoItemProportion _item =
                new TDynamicInfoItemProportion(
                        (unitOrNull.FindProperty(PropertyTypeMana) as TPropertyInt).IntValue,
                        (unitOrNull.FindProperty(PropertyTypeManaMax) as TPropertyInt).IntValue);
            _res.AddItem(TDynamicInfoKeyConst.Mana, _item);
                }
        } else {
            if (UnitTemplateData.Mana > 0) {
                TDynamicInfoItemValue _item = new TDynamicInfoItemValue(UnitTemplateData.Mana);
                _res.AddItem(TDynamicInfoKeyConst.Mana, _item);
            }
        }
        TDynamicInfoItem _item2 = UnitTemplateData.Weapon.GetDynamicInfo(1.0);
        _res.AddItem(UnitTemplateData.Weapon.XPCategory.DynamicInfoKey(), _item2);

        AddDynamicInfoForLevel_IFN(unitOrNull, _res);
        return _res;
    }

    public TWeapon GetWeapon(TUnit unit) {
        TWeapon _weapon = UnitTemplateData.Weapon;
        // During a skill order, ModifyWeapon is applied to the value returned by Copy instead of
        // to UnitTemplateData.Weapon itself. Any other order gets the template's weapon as is.
        if (unit.FirstOrder != null && unit.FirstOrder.OrderType == TAIConst.OrderSkill) {
            TOrderWithAll _order = unit.FirstOrder as TOrderWithAll;
            TSkill _skill = unit.UnitType.FindSkillOrNull(unit, _order.IntValue);
            _weapon = _weapon.Copy();
            _skill.StateOfUnit.ModifyWeapon(unit, _weapon);
        }
        return _weapon;
    }

    /// <summary>
    /// The XP category follows the skill-modified weapon whenever a skill order is active.
    /// </summary>
    protected override TWeaponXPCategory GetWeaponXPCategoryOrNull(TUnit unit) {
        return GetWeapon(unit).XPCategory;
    }

    /// <summary>
    /// Both durations come from ShootFX and the FX timing table. The unit argument is not used.
    /// </summary>
    public double GetDurationPreShoot(TUnit unit) {
        return UnitTemplateData.ShootFX.DurationPreShoot(DicoFXToTimeInterval);
    }

    public double GetDurationPostShoot(TUnit unit) {
        return UnitTemplateData.ShootFX.DurationPostShoot(DicoFXToTimeInterval);
    }
}
}
