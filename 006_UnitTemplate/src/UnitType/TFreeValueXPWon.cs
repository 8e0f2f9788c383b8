using System;
using Common;
using Common.ODX;
using Common.Unit;

namespace UnitTemplate.UnitType
{
  /// <summary>
  /// Represents some XP won, to be allocated.
  /// </summary>
  public class TFreeValueXPWon : TSuper
  {
    /// <summary>
    /// The value
    /// </summary>
    [ODXAttribute]
    public Int32 XP;

    /// <summary>
    /// Constuctor for serialization
    /// </summary>
    public TFreeValueXPWon()
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="xp">XP value</param>
    public TFreeValueXPWon(Int32 xp)
    {
      // The value is stored as given; nothing here checks the sign or bounds of the XP amount.
      XP = xp;
    }
  }
}
