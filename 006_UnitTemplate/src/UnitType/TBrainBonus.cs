/*
 * Drives a bonus unit through its phases by mapping the template's stored state value to a state
 * type: 0 waits, 1 runs the pre-action state, and any other value the post-action state. The
 * template's state exit callbacks advance this value, so this brain only reads it and never passes
 * a state parameter.
 */
using Common;
using Common.CommandBase;
using Common.Unit;
using Common.Geom;

namespace UnitTemplate.UnitType
{
  /// <summary>
  /// Brain of a Bonus
  /// </summary>
  public class TBrainBonus : TBrain
  {
    #region Public Methods
    /// <summary>
    /// Default Constructor.
    /// </summary>
    public TBrainBonus()
    {
    }
    #endregion

    #region Protected Methods/Think
    /// <summary>
    /// Launch the appropriate action.
    /// </summary>
    protected override TStateType LaunchThink(TUnit unit, out TStateParam stateParam)
    {
      TUnitTemplateBonus template = unit.UnitType as TUnitTemplateBonus;
      stateParam = null;

      int state = template.GetState(unit);
      if (state == 0)
      {
        return template.StateWait;
      }
      else if (state == 1)
      {
        return template.StatePreAction;
      }
      else
      {
        return template.StatePostAction;
      }
    }
    #endregion
  }
}
