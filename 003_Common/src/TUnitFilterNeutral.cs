/*
 * Keeps shootable units whose people is neutral.
 */
using Common;
using Common.Generic;
using Common.Interface;
using Common.Unit;
namespace Common . Filter
{
    public class TUnitFilterNeutral : TUnitFilterBase
    {
        #region Members

        private TUnit m_Unit ;
        #endregion
        
        #region Init

        public TUnitFilterNeutral(TUnit unit)
        {
            m_Unit = unit ;
        }
        #endregion
        
        #region Not : & notation

        /// <summary>
        /// Shootability is checked first, so neutral but unshootable units are dropped.
        /// </summary>
        public override bool KeepUnit(TUnit unit)
        {
            return unit.UnitType.IsShootable && unit.People.IsNeutral() ;
        }
        #endregion
    }
}
