/*
 * Appends one unit to a unit-list property of the command's unit, which is resolved through
 * GetUnit_IFP. PropertyIndice picks the property in that unit's PropertyList. The unit to add
 * comes either from the world's unit dictionary or from a local variable. If either unit cannot be
 * found, nothing changes.
 */
using Common.Geom;
using Common.ODX;
using Common.Unit;
using Common.World;
using Common.CommandBase;

namespace Common.CommandProtocol
{
    public class TCommandAddToPropertyUnitList : TCommandAtomicOnUnit
    {
        [ODX]
        public int TargetUnitId;
        [ODX]
        public int TargetLocalVariableId;
        [ODX]
        public int PropertyIndice;

        public TCommandAddToPropertyUnitList()
            : base()
        {
        }

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            TUnit unit_IFP = GetUnit_IFP(contextGetter);
            if (unit_IFP != null)
            {
                TPropertyUnitList unitList = unit_IFP.PropertyList[PropertyIndice] as TPropertyUnitList;
                // A nonzero TargetUnitId takes precedence; TargetLocalVariableId is only read when
                // TargetUnitId is 0, and an id missing from UnitDico adds nothing.
                if (TargetUnitId != 0)
                {
                    if (contextGetter.World.UnitDico.ContainsKey(TargetUnitId))
                    {
                        unitList.Add(contextGetter.World.UnitDico[TargetUnitId]);
                    }
                }
                else
                {
                    if (contextGetter.LocalVariable.GetUnit(TargetLocalVariableId) != null)
                    {
                        unitList.Add(contextGetter.LocalVariable.GetUnit(TargetLocalVariableId));
                    }
                }
            }
        }
    }
}
