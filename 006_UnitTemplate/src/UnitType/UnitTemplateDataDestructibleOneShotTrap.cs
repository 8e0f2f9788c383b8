/*
 * Defines a one-shot trap that waits for moving units on a surface, then acts on them once and
 * dies. An integer State property drives it. The brain maps 0 to Detect, 1 to PreShoot and any
 * other value to PostShoot. Leaving Detect sets the state to 1 (outside edit mode), leaving
 * PreShoot sets it to 2 and hits matching units, and leaving PostShoot kills the trap. Both wait
 * states last as long as the matching part of ShootFX. Before saving, the editor rejects a neutral
 * trap that targets only enemies.
 */
using System;
using System.Linq;
using Common;
using Common.CommandBase;
using Common.Generic;
using Common.Geom;
using Common.Unit;
using Common.ODX;
using Message.Unit;
using Message.Interface;

using UnitTemplate.StateType;
using UnitTemplate.Common;

namespace UnitTemplate.UnitType
{
// external class -----------   

[ODXDoc(Name="Destructible One-Shot Action", Tip="Does an action on moving units once after triggering.")]
    public class TUnitTemplateDataDestructibleOneShotTrap: TUnitTemplateDataWithPV
    {
    // property
    [ODXAttribute] [ODXConstraintIsFXInfinite(Tip = "FX during detection, before action.")]
    public int DetectFX;
    
    /// <summary>
    /// Its pre-shoot and post-shoot durations set the lengths of the PreShoot and PostShoot wait
    /// states.
    /// </summary>
    [ODXAttribute] [ODXConstraintIsObjectNotNullAndConstraintOKAttribute(Tip = "Action FX parameters.")]
    public TShootFX_PreAndPostFX ShootFX;
    
    /// <summary>
    /// Attached to each hit unit as a free value just before the action runs on it.
    /// </summary>
    [ODXAttribute] [ODXConstraintIsFXFinite(Tip = "FX to launch on target units.")]
    public int FXOnTargetUnit;
    
    /// <summary>
    /// Used twice: by the Detect state, and when hitting, both as a bounding box for the grid query
    /// and for the exact intersection test.
    /// </summary>
    [ODXAttribute] [ODXConstraintIsObjectNotNullAndConstraintOKAttribute(Tip = "Trapped surface.")]
    public TSurface TrappedSurface;
    
    /// <summary>
    /// Also passed to the Detect builder, so detection and hitting share the enemy-only rule.
    /// </summary>
    [ODXAttribute] [ODXConstraintIsBoolean(Tip = "Trap only enemy units?")]
    public bool TrapOnlyEnemyUnits;

    /// <summary>
    /// Run once on each unit that passes the hit filter.
    /// </summary>
    [ODXAttribute] [ODXConstraintIsObjectNotNullAndConstraintOKAttribute(Tip = "Action to do on trapped units.")]
    public TActionOnUnit ActionOnUnit;
    
    /// <summary>
    /// Returned directly by GetIconImageVer.
    /// </summary>
    [ODXAttribute] [ODXConstraintIsImage(Tip = "User interface icon for unit.")]
    public int Icon;
    
    // UnitCreator
    protected override TUnitType CreateUnitType(TDictionary<int, TTimeInterval> dicoFXToTimeInterval)   { return new TUnitTemplateDestructibleOneShotTrap(this, dicoFXToTimeInterval); }

    // T_GameTemplateData implementation
    public override int GetIconImageVer(TUnit unitOrNull, IRessourceLoader ressourceLoader)                    { return Icon; }
}

// instance class -----------   

public class TUnitTemplateDestructibleOneShotTrap : TGenericUnitTypeFromTemplateWithPV<TUnitTemplateDataDestructibleOneShotTrap>
    {
    // States
    private TStateType  m_StateDetect;
    /// <summary>
    /// The three states are set in Init and chained through the State property.
    /// </summary>
    private TStateType  m_StatePreShoot;
    /// <summary>
    /// Killing the unit when this state ends is what makes the trap one-shot.
    /// </summary>
    private TStateType  m_StatePostShoot;
    
    /// <summary>
    /// Public so the brain can return the state matching the State value.
    /// </summary>
    public TStateType   StateDetect                                                  { get { return m_StateDetect; } }
    public TStateType   StatePreShoot                                                { get { return m_StatePreShoot; } }
    public TStateType   StatePostShoot                                               { get { return m_StatePostShoot; } }

    // Constructor
    public TUnitTemplateDestructibleOneShotTrap()                                                                     : base()                  {}
    /// <summary>
    /// Passes data and FX timings to the generic base, which exposes them as UnitTemplateData and
    /// DicoFXToTimeInterval.
    /// </summary>
    public TUnitTemplateDestructibleOneShotTrap(TUnitTemplateDataDestructibleOneShotTrap data, TDictionary<int, TTimeInterval>dicoFXToTimeInterval)
                                                                                                                      : base(data, dicoFXToTimeInterval)  {}
                                                                                                                                           
    // from TUnitType
    public override TList<TOrderType>   AllowedOrderTypeList()                      { TList<TOrderType> list = base.AllowedOrderTypeList(); 
                                                                                      // Adds a follow-unit order to the base list.
                                                                                      list.Add(TAIConst.OrderFollowUnit);
                                                                                      // Returns the base list with that single order
                                                                                      // added.
                                                                                      return list; 
                                                                                    }

    /// <summary>
    /// The trap reports no ground collision.
    /// </summary>
    public override bool                HasGroundCollision()                        { return false;  }

    /// <summary>
    /// Sets the AI flag before base.Init and then builds the state machine.
    /// </summary>
    public override void                Init(IRessourceLoader ressourceLoader)      {
                                                                                    // on ne pas tirer une munition sur une munition
                                                                                    ShouldAIShootAtIt = false;
                                                                                    
                                                                                    // Base properties and states are added first.
                                                                                    base.Init(ressourceLoader);
                                                                                    TODX odx = TODX.GetSingleton();
                                                                                    // The State property read and written by GetState,
                                                                                    // SetState and the brain.
                                                                                    AddOrReUsePropertyInt(odx, "/CommonProperty/State", false,                 "State");
                                                                                    // Detect is registered with its own database path
                                                                                    // under the template root.
                                                                                    m_StateDetect            = AddState(odx, "Detect",      "D", UnitTemplateData.RootDatabaseName + "/Detect", false);
                                                                                    // Detection uses the same surface and enemy-only
                                                                                    // flag as the hit step, and calls
                                                                                    // Detect_OnExitOnMasterOrSlaveOnly when the state
                                                                                    // ends.
                                                                                    new TStateTypeBuilderDetect(UnitTemplateData.TrapOnlyEnemyUnits, false, 1.0, UnitTemplateData.TrappedSurface, Detect_OnExitOnMasterOrSlaveOnly).Build(m_StateDetect);
                                                                                    m_StatePreShoot          = AddState(odx, "PreShoot",             "BS", UnitTemplateData.RootDatabaseName + "/PreShoot", false);
                                                                                    // PreShoot is a plain wait whose length is the
                                                                                    // pre-shoot duration of ShootFX, read from the FX
                                                                                    // timing dictionary.
                                                                                    new TStateTypeBuilderWait(false, false, UnitTemplateData.ShootFX.DurationPreShoot(DicoFXToTimeInterval), PreShoot_OnExitOnMasterOrSlaveOnly).Build(m_StatePreShoot);
                                                                                    m_StatePostShoot         = AddState(odx, "PostShoot",           "AS", UnitTemplateData.RootDatabaseName + "/PostShoot", false);
                                                                                    // PostShoot waits for the post-shoot duration, then
                                                                                    // its exit callback kills the unit.
                                                                                    new TStateTypeBuilderWait(false, false, UnitTemplateData.ShootFX.DurationPostShoot(DicoFXToTimeInterval), PostShoot_OnExitOnMasterOrSlaveOnly).Build(m_StatePostShoot);
                                                                                    }
                                                                                   
    // Properties
    public TPropertyTypeInt             PropertyTypeState                                       { get { return GetPropertyInt( 2);  } }
    
    // creation
    public override void                InitOnMaster()                              { Brain = new TBrainDestructibleOneShotTrap(); }

    // access to property
    public int GetState(TUnit unit)                                                             { TPropertyInt pi = unit.FindProperty(PropertyTypeState) as TPropertyInt; return pi.IntValue; }
    /// <summary>
    /// The property is looked up on each call; GetState and SetState both rely on the State
    /// property existing on the unit.
    /// </summary>
    public void SetState(TUnit unit, int state)                                                 { TPropertyInt pi = unit.FindProperty(PropertyTypeState) as TPropertyInt; pi.IntValue = state; }
   
    /// <summary>
    /// Moves the trap from detecting to pre-shoot.
    /// </summary>
    private void Detect_OnExitOnMasterOrSlaveOnly(TUnit unit)
                                                                                                {
                                                                                                // In edit mode the state stays 0, so the brain keeps
                                                                                                // choosing Detect and the trap never fires in the
                                                                                                // editor.
                                                                                                if (!unit.World.IsEditMode)
                                                                                                    {
                                                                                                    int state = GetState(unit);
                                                                                                    // Setting 1 makes the brain pick PreShoot on its
                                                                                                    // next think.
                                                                                                    SetState(unit, 1);
                                                                                                    }
                                                                                                }
                                                                                                
    /// <summary>
    /// Marks the trap as fired, then strikes every matching unit at once.
    /// </summary>
    private void PreShoot_OnExitOnMasterOrSlaveOnly(TUnit unit)
                                                                                                {
                                                                                                int state = GetState(unit);
                                                                                                // Setting 2 first means the brain picks PostShoot
                                                                                                // next, whatever the hit loop does.
                                                                                                SetState(unit, 2);
                                                                                                
                                                                                                // on recherche sous la grille les unités pour les faire piquer
                                                                                                TListStruct10<TUnit> unitList   = new TListStruct10<TUnit>();
                                                                                                
                                                                                                // The grid query uses only the surface's bounding
                                                                                                // box, so it can return units outside the real
                                                                                                // surface; the Intersect test below filters them.
                                                                                                unit.World.UnitGrid.Select(UnitTemplateData.TrappedSurface.GetBoundingBox(unit), ref unitList);
                                                                                                // Every returned unit is tested, each at most once.
                                                                                                for(int i = 0; i < unitList.Count; i++)
                                                                                                    {
                                                                                                    // Each candidate is taken in turn from the selected
                                                                                                    // list.
                                                                                                    TUnit targetUnit = unitList[i];
                                                                                                    // Only live, started, shootable units moving at a
                                                                                                    // speed above zero are hit. Units standing still
                                                                                                    // inside the surface are spared, and so are non-enemy
                                                                                                    // units when the trap is set to trap only enemies.
                                                                                                    if (!targetUnit.Killed && targetUnit.UnitType.IsShootable && targetUnit.Started && targetUnit.UnitType.RetrieveSpeed(targetUnit) > 0.0 && UnitTemplateData.TrappedSurface.Intersect(unit, targetUnit) && (!UnitTemplateData.TrapOnlyEnemyUnits || unit.People.ShootAt(targetUnit.People)))
                                                                                                        HitUnit(unit, targetUnit);
                                                                                                    }
                                                                                                }
    
    /// <summary>
    /// Applies the visual effect first, then the configured action.
    /// </summary>
    private void HitUnit(TUnit unit, TUnit targetUnit)
                                                                                                {
                                                                                                // The FX is stored on the target as a free value,
                                                                                                // using the FX index from the data.
                                                                                                targetUnit.UnitType.SetFreeValue(targetUnit, new TFreeValueFXOnUnit(UnitTemplateData.FXOnTargetUnit));
                                                                                                // The trap unit is passed along with the target, so
                                                                                                // the action can use both.
                                                                                                UnitTemplateData.ActionOnUnit.DoIt(unit, targetUnit);
                                                                                                }
                                                                                               
    /// <summary>
    /// Ends the trap's life after the post-shoot wait.
    /// </summary>
    private void PostShoot_OnExitOnMasterOrSlaveOnly(TUnit unit)
                                                                                                {
                                                                                                // Called with null, and only after the PostShoot
                                                                                                // wait has run its full length.
                                                                                                unit.KillNaturalDeath(null);
                                                                                                }
    
    // edit
    public override bool            CheckAndCorrectBeforeSaveInEditor(TUnit unit, out string error)
                                                                                                {
                                                                                                // Base validation runs first; if it fails, its error
                                                                                                // is returned unchanged.
                                                                                                if (base.CheckAndCorrectBeforeSaveInEditor(unit, out error))
                                                                                                    {
                                                                                                    // A neutral people has no enemy, so with
                                                                                                    // TrapOnlyEnemyUnits set the trap could never hit
                                                                                                    // anything.
                                                                                                    if (unit.People.IsNeutral() && UnitTemplateData.TrapOnlyEnemyUnits) 
                                                                                                        {
                                                                                                        // This message is written to the out parameter and
                                                                                                        // blocks the save.
                                                                                                        error = "A Trap shoots only enemies but is defined as neutral, and then has no enemy.";
                                                                                                        // Any other combination passes once base validation
                                                                                                        // succeeds.
                                                                                                        return false;
                                                                                                        }
                                                                                                    else return true;
                                                                                                    }
                                                                                                else return false;
                                                                                                }
                                                                                              
    // from TUnitType
    public override EUnitTypeSelectionCategory  SelectionCategory()                             { return EUnitTypeSelectionCategory.UnitBuilding; }

    }
    
    
// instance class -----------   

public class TBrainDestructibleOneShotTrap: TBrain
    {
    /// <summary>
    /// A stateless mapping from the stored State value to a state, with no parameter.
    /// </summary>
    protected override TStateType LaunchThink(TUnit unit, out TStateParam stateParam)
                                                                                                {
                                                                                                // The cast matches InitOnMaster, which installs this
                                                                                                // brain on the trap type.
                                                                                                TUnitTemplateDestructibleOneShotTrap tpl =  unit.UnitType as TUnitTemplateDestructibleOneShotTrap;
                                                                                                
                                                                                                // None of the trap states takes a parameter.
                                                                                                stateParam = null;
                                                                                                // The property written by the exit callbacks picks
                                                                                                // the state; for example, after PreShoot exits and
                                                                                                // sets 2, this returns PostShoot.
                                                                                                int state = tpl.GetState(unit);
                                                                                                // Only 0 leads to Detect; 1 leads to PreShoot and
                                                                                                // every other value to PostShoot.
                                                                                                if (state == 0) return tpl.StateDetect;
                                                                                                else if (state == 1) return tpl.StatePreShoot;
                                                                                                else return tpl.StatePostShoot;
                                                                                                }
}        
    
    

}
