using System;
using System.Linq;
using Common;
using Common.ODX;
using Common.Generic;
using Common.CommandBase;
using Common.Unit;
using Common.Geom;
using UnitTemplate.Common;
using UnitTemplate.StateType;
using Message.Interface;
using Common.Filter;
using Message.Unit;

namespace UnitTemplate.UnitType
{
  /// <summary>
  /// ODX data for Bonus
  /// </summary>
  [ODXDoc(Name = "One-Shot Bonus", Tip = "Executes an action on to the first detected moving unit, then disappears.")]
  public class TUnitTemplateDataBonus : TUnitTemplateData
  {
    //----------------
    // Properties ODX
    //----------------

    /// <summary>
    /// FX to wait for unit.
    /// </summary>
    [ODXAttribute]
    [ODXConstraintIsFXInfinite(Tip = "FX to wait for unit.")]
    public Int32 WaitFX;

    /// <summary>
    /// FX before Action
    /// </summary>
    [ODXAttribute]
    [ODXConstraintIsFXConstant(Tip = "FX before action.")]
    public Int32 PreActionFX;
    /// <summary>
    ///  FX after Action
    /// </summary>
    [ODXAttribute]
    [ODXConstraintIsFXConstant(Tip = "FX after action.")]
    public Int32 PostActionFX;

    /// <summary>
    /// Surface to detect unit
    /// </summary>
    [ODXAttribute]
    [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Detection surface.")]
    public TSurface DetectionSurface;

    /// <summary>
    /// If true only player unit can get bonus
    /// </summary>
    [ODXAttribute]
    [ODXConstraintIsBoolean(Tip = "Only units controled by a player can get bonus.")]
    public bool OnlyPlayerUnits;
    /// <summary>
    /// Action on Unit
    /// </summary>
    [ODXAttribute]
    [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Action to do on first detected unit.")]
    public TActionOnUnit ActionOnUnit;
    //----------------
    // Constructor
    //----------------

    /// <summary>
    /// Constructor
    /// </summary>
    public TUnitTemplateDataBonus()
    {
    }
    /// <summary>
    /// Create a true UnitType
    /// </summary>
    protected override TUnitType CreateUnitType(TDictionary<Int32, TTimeInterval> dicoFXToTimeInterval)
    {
      return new TUnitTemplateBonus(this, dicoFXToTimeInterval);
    }


    /// <summary>
    /// GetIconImageVer
    /// </summary>
    public override int GetIconImageVer(TUnit unitOrNull, IRessourceLoader ressourceLoader)
    {
      // The icon comes from the wait effect, which is what shows while the bonus waits.
      return GetImageVerFromFX(WaitFX, ressourceLoader);
    }

  }

  /// <summary>
  /// UnitType for Bonus
  /// </summary>
  public class TUnitTemplateBonus : TGenericUnitTypeFromTemplate<TUnitTemplateDataBonus>
  {
    /// <summary>
    /// States are created in Init and stay null until it has run.
    /// </summary>
    private TStateType m_StateWait;
    private TStateType m_StatePreAction;
    private TStateType m_StatePostAction;

    //-----------------
    // Attributes
    //----------------
    #region PublicProperties
    /// <summary>
    /// Get StatWaiting
    /// </summary>
    public TStateType StateWait { get { return m_StateWait; } }
    /// <summary>
    /// Action State
    /// </summary>
    public TStateType StatePreAction { get { return m_StatePreAction; } }
    /// <summary>
    /// Action State
    /// </summary>
    public TStateType StatePostAction { get { return m_StatePostAction; } }

    #endregion

    //--------------------
    // Constructor
    //-------------------
    /// <summary>
    /// Default constructor for serialization
    /// </summary>
    public TUnitTemplateBonus()
    {
    }
    /// <summary>
    /// Constructor
    /// </summary>
    public TUnitTemplateBonus(TUnitTemplateDataBonus data, TDictionary<Int32, TTimeInterval> dicoFXToTimeInterval)
      : base(data, dicoFXToTimeInterval)
    { }

    #region Public Methods
    /// <summary>
    /// True if the Template has an collison with the ground.
    /// </summary>
    public override bool HasGroundCollision()
    {
      return false;
    }

    /// <summary>
    /// Called once at load. Init ODX properties.
    /// </summary>
    /// <remarks>To call once in a derrived class.</remarks>
    public override void Init(IRessourceLoader ressourceLoader)
    {
      // Base init runs before the State property and states are added.
      base.Init(ressourceLoader);
      // Default value 
      IsSelectionable = false;
      IsShootable = false;
      IsAlwaysVisibleIfNeutral = false;

      TODX ODX = TODX.GetSingleton();
      //---------------
      // Properties
      //---------------
      {
        // State values are 0 waiting, 1 pre-action, 2 post-action, as read by TBrainBonus.
        AddOrReUsePropertyInt(ODX, "/CommonProperty/State", false, "State");
      }

      //---------------
      // States
      //---------------

      m_StateWait = AddState(ODX, "Wait", "W", UnitTemplateData.RootDatabaseName + "/Wait", false);
      {
        // Leaving the wait state is what moves the bonus to pre-action.
        new TStateTypeBuilderDetect(false, UnitTemplateData.OnlyPlayerUnits, 1.0, UnitTemplateData.DetectionSurface, 
          Wait_OnExitOnMasterOrSlaveOnly).Build(m_StateWait);
      }
      m_StatePreAction = AddState(ODX, "PreAction", "BS", UnitTemplateData.RootDatabaseName + "/PreAction", false);
      {
        // Each action state lasts as long as the shortest run of its effect, so that effect must
        // have an entry in the dictionary.
        new TStateTypeBuilderWait(false, false, DicoFXToTimeInterval[UnitTemplateData.PreActionFX].MinDuration, 
          PreAction_OnExitOnMasterOrSlaveOnly).Build(m_StatePreAction);
      }

      m_StatePostAction = AddState(ODX, "PostAction", "AS", UnitTemplateData.RootDatabaseName + "/PostAction", false);
      {
        new TStateTypeBuilderWait(false, false, DicoFXToTimeInterval[UnitTemplateData.PostActionFX].MinDuration, 
          PostAction_OnExitOnMasterOrSlaveOnly).Build(m_StatePostAction);
      }
    }

    /// <summary>
    /// Get State Property
    /// </summary>
    public TPropertyTypeInt PropertyTypeState { get { return GetPropertyInt(0); } }

    /// <summary>
    /// Called in master context only.
    /// </summary>
    /// <remarks>Can use for some states all what you want. 
    /// You can also register Events. Called in master context.
    /// </remarks>
    public override void InitOnMaster()
    {
      Brain = new TBrainBonus();
    }
    /// <summary>
    /// Get the current State
    /// </summary>
    public int GetState(TUnit unit)
    {
      // The State property must exist on the unit, or this cast yields null and throws.
      return (unit.FindProperty(PropertyTypeState) as TPropertyInt).IntValue;
    }
    /// <summary>
    /// Set the current State
    /// </summary>
    public void SetState(TUnit unit, int state)
    {
      (unit.FindProperty(PropertyTypeState) as TPropertyInt).IntValue = state;
    }
    #endregion
    #region Private Methods
    private void Wait_OnExitOnMasterOrSlaveOnly(TUnit unit)
    {
      // In edit mode the bonus stays in its waiting state.
      if (unit.World.IsEditMode == false)
      {
        int state = GetState(unit);
        SetState(unit, 1);
      }
    }
    private void PreAction_OnExitOnMasterOrSlaveOnly(TUnit unit)
    {
      // 1. Update state
      int state = GetState(unit);
      // The state moves forward before the action, so post-action follows even when no unit is
      // found.
      SetState(unit, 2);

      // 2. Find units
      TListStruct10<TUnit> cell = new TListStruct10<TUnit>();
      unit.World.UnitGrid.Select(UnitTemplateData.DetectionSurface.GetBoundingBox(unit), ref cell);
      // Only the first unit that is alive, shootable, started, moving and inside the surface gets
      // the action.
      for (int cpt_unit = 0; cpt_unit < cell.Count; ++cpt_unit)
      {
        TUnit unitToTest = cell[cpt_unit];
        if (unitToTest.Killed == false && unitToTest.UnitType.IsShootable && unitToTest.Started)
        {
          if (UnitTemplateData.OnlyPlayerUnits == false || unitToTest.People.IsPlayer)
          {
            // A unit with zero speed is skipped, so only moving units receive the bonus.
            if (unitToTest.UnitType.RetrieveSpeed(unitToTest) > 0.0
              && UnitTemplateData.DetectionSurface.Intersect(unit, unitToTest))
            {
              UnitTemplateData.ActionOnUnit.DoIt(unit, unitToTest);
              return;
            }
          }
        }
      }
    }
    private void PostAction_OnExitOnMasterOrSlaveOnly(TUnit unit)
    {
      // The bonus removes itself once post-action ends, so it acts at most once.
      unit.Kill();
    }
    #endregion
  }

}
