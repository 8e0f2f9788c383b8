/*
 * Defines a defense turret. The data class holds the editor-set fields: base image, shoot FX,
 * weapon, polygons and radii. CreateUnitType turns this data into a TUnitTemplateBuildingTurret.
 * Its Init adds turret orientation and target orientation vector properties, plus the Do Nothing
 * and Shoot states. On the master side InitOnMaster attaches a TBrainBuildingTurret, and both
 * orientations are set to (1,0) after a unit is created or loaded. On each think the brain picks
 * Shoot or Do Nothing. With no order it shoots the closest enemy the scanner finds within
 * ReactionRadius; with an order it shoots the ordered unit only while the scanner allows it.
 */
using System;
using System.Linq;
using Common;
using Common.CommandBase;
using Common.Geom;
using Common.ODX;
using Common.Generic;
using Common.Unit;
using Message.Unit;
using Message.Interface;

using UnitTemplate.Common;

namespace UnitTemplate.UnitType
{
// external class -----------
 
[ODXDoc(Name = "Building turret", Tip = "Defense tower, which can rotate to target and shoot. Can be injured and destroyed.")]
    public class TUnitTemplateDataBuildingTurret : TUnitTemplateDataWithPV
    {
    // property
    
    [ODXAttribute] [ODXConstraintIsObjectNotNullAndConstraintOKAttribute(Tip = "FX for Turret base, which never rotates.")]
    public TImageOrFX Base_ImageOrFX;
    
    /// <summary>
    /// Supplies the pre-shoot and post-shoot durations that GetDurationPreShoot and
    /// GetDurationPostShoot compute from the FX timing dictionary.
    /// </summary>
    [ODXAttribute] [ODXConstraintIsObjectNotNullAndConstraintOKAttribute(Tip = "Turret canon shoot FX parameters.")]
    public TShootFX Turret_ShootFX;

    /// <summary>
    /// Drives the shoot radii in RetrieveMaxShootRadius, target selection in the brain, and the
    /// dynamic info entry keyed by its XP category.
    /// </summary>
    [ODXAttribute] [ODXConstraintIsObjectNotNullAndConstraintOKAttribute(Tip = "Weapon used.")]
    public TWeaponCommon Weapon;
    
    /// <summary>
    /// Parsed and scaled by DefaultSize in RetrieveGroundCollision; null or text that is not a
    /// polygon gives no collision polygon.
    /// </summary>
    [ODXAttribute] [ODXConstraintIsPolygon(Tip = "Ground occupation of unit.")]
    public string GroundCollision;
    
    /// <summary>
    /// Parsed and scaled in RetrieveVisionBlockedPolygon; only a valid polygon here marks vision as
    /// fully blocked.
    /// </summary>
    [ODXAttribute] [ODXConstraintIsPolygon(Tip = "Vision occupation of unit.")]
    public string VisionBlockedPolygon;
    
    /// <summary>
    /// Returned as-is by GetIconImageVer, whatever unit is passed.
    /// </summary>
    [ODXAttribute] [ODXConstraintIsImage(Tip = "User interface icon for unit.")]
    public int Icon;

    /// <summary>
    /// Bounded to 0..15 and returned by GetVisionRadius.
    /// </summary>
    [ODXAttribute] [ODXConstraintIsDoubleBorne(Min = 0, Max = 15, Tip = "Only units within this radius can be seen, from center of unit.")]
    public double VisionRadius;

    /// <summary>
    /// Bounded to 1..12 and passed to the scanner as the search radius when the turret has no
    /// order.
    /// </summary>
    [ODXAttribute] [ODXConstraintIsDoubleBorne(Min = 1, Max = 12, Tip = "Unit only moves to enemies within this radius, from center of unit.")]
    public double ReactionRadius;
    
    // UnitCreator
    protected override TUnitType CreateUnitType(TDictionary<int, TTimeInterval> dicoFXToTimeInterval)   { return new TUnitTemplateBuildingTurret(this, dicoFXToTimeInterval); }

    // T_GameTemplateData implementation
    public override int GetIconImageVer(TUnit unit, IRessourceLoader ressourceLoader) { return Icon; }
    /// <summary>
    /// The turret reports its configured radius as its vision, so two turrets with different
    /// VisionRadius see different distances.
    /// </summary>
    public override double GetVisionRadius()                                          { return VisionRadius; }
    }
    
    
    
    
// instance class -----------
    
    
    
public class TUnitTemplateBuildingTurret : TGenericUnitTypeFromTemplateWithPV<TUnitTemplateDataBuildingTurret>, IGetWeapon
                                                                                                         , StateType.IGetShootDuration
    {
    // States
    private TStateType  m_StateDoNothing;
    /// <summary>
    /// Assigned in Init; stays null until Init has run, and the brain reads it through StateShoot.
    /// </summary>
    private TStateType  m_StateShoot;
    /// <summary>
    /// Read-only access so the brain can return these states without changing them.
    /// </summary>
    public  TStateType  StateDoNothing              { get { return m_StateDoNothing;        } }
    public  TStateType  StateShoot                  { get { return m_StateShoot;            } }

    // Constructor
    public TUnitTemplateBuildingTurret()                                                                              : base()      {}
    /// <summary>
    /// Hands the data and the FX timing dictionary to the generic base, which keeps them as
    /// UnitTemplateData and DicoFXToTimeInterval.
    /// </summary>
    public TUnitTemplateBuildingTurret(TUnitTemplateDataBuildingTurret data, TDictionary<int, TTimeInterval>dicoFXToTimeInterval) 
                                                                                                                      : base(data, dicoFXToTimeInterval)   {}

    // from TUnitType
    public override double RetrieveMaxShootRadius(TUnit unit, out double minShootRadiusOrZero)
        {
        // The minimum shoot radius comes straight from the weapon and is the same in single and
        // multiplayer.
        minShootRadiusOrZero = UnitTemplateData.Weapon.MinShootRadius;
        // In multiplayer the maximum radius is raised to at least
        // TWeapon.MIN_SHOOT_RADIUS_MULTIPLAYER. When the weapon's ShootRadius is below that floor,
        // the floor is returned instead.
        if (unit.World.IsMultiPlayer) return Math.Max(UnitTemplateData.Weapon.ShootRadius, TWeapon.MIN_SHOOT_RADIUS_MULTIPLAYER);
        // Outside multiplayer the weapon radius is used unchanged.
        return UnitTemplateData.Weapon.ShootRadius;
        }

    /// <summary>
    /// A turret always reports ground collision, even when GroundCollision yields no polygon.
    /// </summary>
    public override bool                HasGroundCollision()                                    { return true;  }
    /// <summary>
    /// Calls base.Init first so the base properties and states exist before the turret adds its
    /// own.
    /// </summary>
    public override void                Init(IRessourceLoader ressourceLoader) 
                                                                                                {
                                                                                                base.Init(ressourceLoader);
                                                                                                // Marks the turret type to appear on the minimap.
                                                                                                IsOnMinimap = true;
                                                                                                TODX odx = TODX.GetSingleton();
                                                                                                // Both orientation properties are 2D vectors. The
                                                                                                // getters further down read them back by fixed
                                                                                                // indices 2 and 3.
                                                                                                AddOrReUsePropertyVector2D(odx, "/CommonProperty/TurretOrientation", false,                     "TurretOrientation");
                                                                                                AddOrReUsePropertyVector2D(odx, "/CommonProperty/TurretTargetOrientation", false,               "TurretTargetOrientation");
                                                                                                // The state's database path is built from the
                                                                                                // template's RootDatabaseName, so each turret
                                                                                                // template gets its own Do Nothing entry.
                                                                                                m_StateDoNothing  = AddState(odx, "Do Nothing", "Z", UnitTemplateData.RootDatabaseName + "/DoNothing", false);
                                                                                                // The builder configures the freshly added state in
                                                                                                // place; the state is registered but not functional
                                                                                                // until Build runs.
                                                                                                new StateType.TStateTypeBuilderDoNothing(true, false).Build(m_StateDoNothing);
                                                                                                // Added after Do Nothing, following the same pattern
                                                                                                // with its own name, short code and path.
                                                                                                m_StateShoot      = AddState(odx, "Shoot", "S", UnitTemplateData.RootDatabaseName + "/Shoot", false);
                                                                                                // The turret passes itself twice: as the weapon
                                                                                                // source (IGetWeapon) and as the shoot-duration
                                                                                                // source (IGetShootDuration).
                                                                                                new StateType.TStateTypeBuilderShoot(this, this, false).Build(m_StateShoot);
                                                                                                }

    /// <summary>
    /// The passed unit is not read here; the result depends only on template data.
    /// </summary>
    public override TPolygon2D            RetrieveGroundCollision(TUnit unitNotToUseExceptForPolygon, out bool isGroundBlockedForLightUnit, out bool isStaticGroundOccupation)
                                                                                                {
                                                                                                // The turret's ground occupation is never reported
                                                                                                // as static.
                                                                                                isStaticGroundOccupation = false;
                                                                                                // Light units are always blocked by a turret; there
                                                                                                // is no data field to change this.
                                                                                                isGroundBlockedForLightUnit = true;
                                                                                                // No polygon text means no collision polygon.
                                                                                                if (UnitTemplateData.GroundCollision == null) return null;
                                                                                                else if (TPolygon2D.IsStringAPolygon(UnitTemplateData.GroundCollision))
                                                                                                {
                                                                                                // Only reached once IsStringAPolygon has accepted
                                                                                                // the text, so conversion works on validated input.
                                                                                                TPolygon2D polygon = TPolygon2D.ConvertStringToPolygon(UnitTemplateData.GroundCollision);
                                                                                                // The unit-space polygon is scaled by the template's
                                                                                                // DefaultSize, so a size of 2 doubles each
                                                                                                // coordinate of the shape.
                                                                                                return polygon.Scale(UnitTemplateData.DefaultSize);
                                                                                                }
                                                                                                else return null;
                                                                                                }

    /// <summary>
    /// Mirrors RetrieveGroundCollision but uses the float polygon type and also reports whether
    /// vision is fully blocked.
    /// </summary>
    public override TPolygon2D_F    RetrieveVisionBlockedPolygon(TUnit unit,  out bool isVisionFullyBlocked)
                                                                                                {
                                                                                                // Defaults to not blocked, which is what callers get
                                                                                                // on the null and unparsable paths.
                                                                                                isVisionFullyBlocked = false;
                                                                                                // A null field gives no vision polygon.
                                                                                                if (UnitTemplateData.VisionBlockedPolygon == null) return null;
                                                                                                else if (TPolygon2D_F.IsStringAPolygon(UnitTemplateData.VisionBlockedPolygon))
                                                                                                {
                                                                                                // Parsed only after the validity check, as for the
                                                                                                // ground polygon.
                                                                                                TPolygon2D_F polygon =  TPolygon2D_F.ConvertStringToPolygon(UnitTemplateData.VisionBlockedPolygon);
                                                                                                // Full vision blocking is tied to having a valid
                                                                                                // polygon; it is not read from a data field.
                                                                                                isVisionFullyBlocked = true;
                                                                                                // DefaultSize is cast to the float vector type so it
                                                                                                // can scale the float polygon.
                                                                                                return polygon.Scale((TVector2D_F)UnitTemplateData.DefaultSize);
                                                                                                }
                                                                                                else return null;
                                                                                                }
    
   
   
  // from TGenericUnitTypeFromTemplate
    public override void                InitOnMaster()                                          { Brain = new TBrainBuildingTurret(); }

    // Properties
    public TPropertyTypeVector2D        PropertyTypeTurretOrientation                             { get { return GetPropertyVector2D( 2); } }
    /// <summary>
    /// Read by fixed index 3, right after the orientation at index 2, matching the order of the two
    /// AddOrReUsePropertyVector2D calls in Init.
    /// </summary>
    public TPropertyTypeVector2D        PropertyTypeTurretTargetOrientation                       { get { return GetPropertyVector2D( 3); } }

    /// <summary>
    /// Sets both the current and the target orientation to (1,0), a unit vector along positive x,
    /// so a new turret starts with a defined facing.
    /// </summary>
    private void                        InitTurrentOrientation(TUnit unit)
                                                                                                { 
                                                                                                // pour éviter justification à 0 par défaut lors de la création
                                                                                                ( unit.FindProperty(PropertyTypeTurretOrientation)       as TPropertyVector2D).Vector2DValue = new TVector2D(1, 0); 
                                                                                                ( unit.FindProperty(PropertyTypeTurretTargetOrientation) as TPropertyVector2D).Vector2DValue = new TVector2D(1, 0); 
                                                                                                }
                                                                                            
    /// <summary>
    /// Runs after base creation so the orientation properties already exist on the unit when they
    /// are set.
    /// </summary>
    protected override void             AfterCreateUnitOnMaster(TUnit unit)                       { base.AfterCreateUnitOnMaster(unit); InitTurrentOrientation(unit); }
    /// <summary>
    /// Also runs after load, so a loaded turret's orientation is reset to (1,0) rather than kept.
    /// </summary>
    protected override void             AfterLoadUnitOnMaster(TUnit unit)                         { base.AfterLoadUnitOnMaster(unit);   InitTurrentOrientation(unit); }
    /// <summary>
    /// Adds nothing to the base kill handling.
    /// </summary>
    protected override void             OnKillUnitOnMaster(TUnit unit)                            { base.OnKillUnitOnMaster(unit); }

    // from TUnitType
    public override TList<TOrderType>   AllowedOrderTypeList()                                  { TList<TOrderType> list = base.AllowedOrderTypeList();
                                                                                                  // Adds unit attack orders to the base list; the
                                                                                                  // brain later reads any first order as a
                                                                                                  // TOrderWithUnit.
                                                                                                  list.Add(TAIConst.OrderAttackUnit); 
                                                                                                  // The single-shot variant of the attack order is
                                                                                                  // allowed as well.
                                                                                                  list.Add(TAIConst.OrderAttackUnitOnce);  
                                                                                                  // Returns the list from the base call with the two
                                                                                                  // attack orders appended.
                                                                                                  return list; 
                                                                                                }

    /// <summary>
    /// Extends the base dynamic info with a weapon entry.
    /// </summary>
    public override TDynamicInfo        GetDynamicInfo(TUnit unitOrNull)
                                                                                                {
                                                                                                TDynamicInfo dic =  base.GetDynamicInfo(unitOrNull);
                                                                                                // The weapon's info is built with a factor of 1.0.
                                                                                                TDynamicInfoItem forCategory = UnitTemplateData.Weapon.GetDynamicInfo(1.0);
                                                                                                // The weapon entry is keyed by the weapon's XP
                                                                                                // category, so the key follows that category.
                                                                                                dic.AddItem(UnitTemplateData.Weapon.XPCategory.DynamicInfoKey(), forCategory);
                                                                                                // Returns the base dictionary with the weapon entry
                                                                                                // added.
                                                                                                return dic;
                                                                                                }
                                                                                                
    // from IGetWeapon
    public TWeapon                      GetWeapon(TUnit unit)                                   { return UnitTemplateData.Weapon; }

    // from StateType.IGetShootDuration
    public double                       GetDurationPreShoot(TUnit unit)                         { return UnitTemplateData.Turret_ShootFX.DurationPreShoot(DicoFXToTimeInterval); }
    /// <summary>
    /// Both shoot durations come from the same shoot FX and use the FX timing dictionary passed at
    /// construction.
    /// </summary>
    public double                       GetDurationPostShoot(TUnit unit)                        { return UnitTemplateData.Turret_ShootFX.DurationPostShoot(DicoFXToTimeInterval); }
    
    // from TUnitType
    public override EUnitTypeSelectionCategory  SelectionCategory()                             { return EUnitTypeSelectionCategory.UnitBuilding; }
    }
    
    
    
    
// instance class -----------   a turret 
public class TBrainBuildingTurret: TBrain
    {

    /// <summary>
    /// Picks the next state and its parameter each time the brain thinks.
    /// </summary>
    protected override TStateType   LaunchThink(TUnit unit, out TStateParam stateParam)
                                                                                                {
                                                                                                // The cast matches the pairing made by InitOnMaster,
                                                                                                // which installs this brain on
                                                                                                // TUnitTemplateBuildingTurret.
                                                                                                TUnitTemplateBuildingTurret tpl =  unit.UnitType as TUnitTemplateBuildingTurret;
                                                                                                // Both candidates start as null and stay null when
                                                                                                // the scanner is missing or finds nothing.
                                                                                                TUnit unitAtClosestDist      = null;
                                                                                                TUnit unitAtMinHP            = null;
                                                                                                // The scan runs before the order check, using
                                                                                                // ReactionRadius and the weapon; it yields the
                                                                                                // closest enemy and the one with least HP.
                                                                                                if (unit.Scanner != null) unit.Scanner.BestEnemyTargetFromScanner(unit, tpl.UnitTemplateData.Weapon, tpl.UnitTemplateData.ReactionRadius, out unitAtClosestDist, out unitAtMinHP);
                                                                                                
                                                                                                // Without an order the turret chooses its own
                                                                                                // target.
                                                                                                if (unit.FirstOrder == null)
                                                                                                    {
                                                                                                    // The closest enemy is chosen. For example, with
                                                                                                    // enemies at distances 3 and 5 inside
                                                                                                    // ReactionRadius, the one at 3 becomes the target.
                                                                                                    if (unitAtClosestDist != null)
                                                                                                        {
                                                                                                        // The target is passed to the Shoot state through a
                                                                                                        // unit parameter.
                                                                                                        stateParam                  = new TStateParamUnit(unitAtClosestDist);
                                                                                                        return tpl.StateShoot; 
                                                                                                        }
                                                                                                    else 
                                                                                                        {
                                                                                                        // No target means no parameter, and the turret
                                                                                                        // idles.
                                                                                                        stateParam                  = null;
                                                                                                        return tpl.StateDoNothing; 
                                                                                                        }
                                                                                                    }
                                                                                                else
                                                                                                    {
                                                                                                    // With an order, the ordered unit is the only
                                                                                                    // candidate and the scan result above is ignored.
                                                                                                    TUnit unitTarget                = (unit.FirstOrder as TOrderWithUnit).UnitValue;
                                                                                                    // The ordered target is shot only when a scanner
                                                                                                    // exists and reports the weapon can hit it;
                                                                                                    // otherwise the turret idles while keeping the
                                                                                                    // order.
                                                                                                    if (unit.Scanner != null && unit.Scanner.CanShootAt(unit, unitTarget, tpl.UnitTemplateData.Weapon))
                                                                                                        {
                                                                                                        // Same Shoot setup as the automatic path, but aimed
                                                                                                        // at the ordered unit.
                                                                                                        stateParam                  = new TStateParamUnit(unitTarget);
                                                                                                        return tpl.StateShoot; 
                                                                                                        }
                                                                                                    else 
                                                                                                        {
                                                                                                        // Idling clears the parameter; the order stays first
                                                                                                        // in the unit's list.
                                                                                                        stateParam                  = null;
                                                                                                        return tpl.StateDoNothing; 
                                                                                                        }
                                                                                                    }
                                                                                                }
}


    
    
}
