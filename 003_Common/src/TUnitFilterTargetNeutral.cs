/*
 * Keeps only the unit that the reference unit's first order targets, and only when that target
 * belongs to a neutral people. GetTargetNeutralOrNull finds the target and is static, so other
 * code can call it directly.
 */
using Common;
using Common.Generic;
using Common.Helper;
using Common.Interface;
using Common.Unit;
namespace Common . Filter
{
    public class TUnitFilterTargetNeutral : TUnitFilterBase
    {
        #region Members

        private TUnit m_Unit ;
        #endregion
        
        #region Init

        public TUnitFilterTargetNeutral(TUnit unit)
        {
            m_Unit = unit ;
        }
        #endregion
        
        #region Not : & notation

        public override bool KeepUnit(TUnit unit)
        {
            // The target is looked up on every call, so it follows the reference unit's current
            // first order. With no neutral target, null matches no non-null unit.
            TUnit target = GetTargetNeutralOrNull(m_Unit) ;
            // Reference comparison: only the same unit instance counts.
            return (object) target == (object) unit ;
        }
        #endregion
        
        #region Utils

        public static TUnit GetTargetNeutralOrNull(TUnit unit)
        {
            // The first order must be a TOrderWithUnit whose UnitValue is set and belongs to a
            // neutral people; otherwise null is returned.
            if (unit.FirstOrder is TOrderWithUnit && ((unit.FirstOrder as TOrderWithUnit) . UnitValue != null) && ((unit.FirstOrder as TOrderWithUnit) . UnitValue.People.IsNeutral()))
            {
                return ((unit.FirstOrder as TOrderWithUnit) . UnitValue) ;
            }
            return null ;
        }
        #endregion
    }
}
