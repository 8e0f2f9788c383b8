/*
 * Condition that is true when the configured name is present in the unit's variable string, as
 * decided by THelperVariableString. A constraint method validates the name when the object is
 * configured.
 */
using System;
using System.Linq;
using Common.ODX;
using Common.Unit;
using UnitTemplate.Common;
using Common.CommandBase;
using Common.Geom;
using UnitTemplate.UnitType;
using Message.Ressource;
using Common.CommandProtocol;
using Common.Helper;
using Common.Interface;
using Common.Avatar;
using Common;
using Common.Generic;

namespace UnitTemplate.Skill {
  [ODXDoc(Name = "Test Variable String", Tip = "Test if a variable is contained in unit Variable String.")]
  public class TConditionOnUnitVariableStringContains : TConditionOnUnit {

    [ODX()]
    [ODXConstraintIsStringNotNull(Tip = "Variable Name.")]
    public string VariableName;

    /// <summary>
    /// Refuses any name containing ';' and puts the message in error; otherwise error is null and
    /// the check passes.
    /// </summary>
    [ODXConstraintMethod()]
    public bool IsConstraintMultiOk(out string error) {
      if(VariableName.Contains(";"))
      {
        error="VariableName can't contain ';'";
        return false;
      }

      error=null;
      return true;
    }
    public override bool IsTrue(TUnit unit) {
      return THelperVariableString.ContainsVariable(unit, VariableName);
    }
  }
}
