/*
 * Wraps any IUnitFilterBase as a TUnitFilterBase so it gains FilterList and can be combined in And
 * and Or filters. KeepUnit just forwards to the wrapped object.
 */
using Common;
using Common.Generic;
using Common.Interface;
using Common.Unit;
namespace Common . Filter
{
    public class TUnitFilterGeneric : TUnitFilterBase
    {
        #region Members

        private IUnitFilterBase m_UnitFilterBase ;
        #endregion
        
        #region Init

        public TUnitFilterGeneric(IUnitFilterBase unitFilterBase)
        : base()
        {
            m_UnitFilterBase = unitFilterBase ;
        }
        #endregion
        
        #region Not : & notation

        public override bool KeepUnit(TUnit unit)
        {
            return m_UnitFilterBase.KeepUnit(unit) ;
        }
        #endregion
    }
}
