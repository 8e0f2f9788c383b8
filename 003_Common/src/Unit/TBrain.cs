/*
 * Wraps unit decision making. A world in edit mode always gets the unit type's first state with a
 * null parameter, and otherwise the subclass's LaunchThink picks the state. TFreeValueLastThink
 * stores a game time as an ODX field.
 */
using Common;
using Common.Avatar;
using Common.World;
using Common.Base;
using Common.ODX;
using Common.Unit;
using Common.Lib;

namespace Common.Unit
{
  public abstract class TBrain : TSuper
  {
    public TStateType Think(TUnit unit, out TStateParam stateParam)
    {
      if (unit.World.IsEditMode)
      {
        stateParam = null;
        return unit.UnitType.StateList[0];
      }
      return LaunchThink(unit, out stateParam);
    }
    protected abstract TStateType LaunchThink(TUnit unit, out TStateParam stateParam);
  }

  public class TFreeValueLastThink : TSuper
  {
    [ODX]
    public double GameTime;

    public TFreeValueLastThink()
    {
    }
    public TFreeValueLastThink(double gameTime)
    {
      GameTime = gameTime;
    }
  }

}
