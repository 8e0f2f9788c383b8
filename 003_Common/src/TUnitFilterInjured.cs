/*
 * Keeps units that have hit points and fewer than their maximum, optionally only when the unit
 * type is active.
 */
using Common;
using Common.Generic;
using Common.Helper;
using Common.Interface;
using Common.Unit;
namespace Common . Filter
{
    public class TUnitFilterInjured : TUnitFilterBase
    {
        #region Members

        /// <summary>
        /// Left false by the parameterless constructor, so inactive units are kept too.
        /// </summary>
        private bool m_OnlyActiveUnits ;
        #endregion
        
        #region Init

        public TUnitFilterInjured()
        : base()
        {
        }
        public TUnitFilterInjured(bool onlyActiveUnits)
        : base()
        {
            m_OnlyActiveUnits = onlyActiveUnits ;
        }
        #endregion
        
        #region Not : & notation

        public override bool KeepUnit(TUnit unit)
        {
            // HasPV is checked before GetPV runs, so units without hit points are dropped.
            // Example: a unit at 30 of 50 hit points is kept, and one at 50 of 50 is not.
            return (!m_OnlyActiveUnits || unit.UnitType.IsActive()) && THelperPV.HasPV(unit) && THelperPV.GetPV(unit) < THelperPV.GetPVMax(unit) ;
        }
        #endregion
    }
}
