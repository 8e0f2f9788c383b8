/*
 * Combines filters with logical OR: a unit is kept as soon as one added filter keeps it.
 */
using Common;
using Common.Generic;
using Common.Interface;
using Common.Unit;
namespace Common . Filter
{
    public class TUnitFilterOr : TUnitFilterBase
    {
        #region Members

        private TList<TUnitFilterBase> m_FilterList ;
        #endregion
        
        #region Init

        public TUnitFilterOr()
        {
            m_FilterList = new TList<TUnitFilterBase>() ;
        }
        #endregion
        
        #region Not : | notation

        public void AddFilter(TUnitFilterBase unitFilterBase)
        {
            m_FilterList.Add(unitFilterBase) ;
        }
        #endregion
        
        #region IUnitFilter implementation

        /// <summary>
        /// Filters run in the order they were added, and the loop stops at the first acceptance.
        /// With no filters added every unit is rejected.
        /// </summary>
        public override bool KeepUnit(TUnit unit)
        {
            foreach (TUnitFilterBase unitFilterBase in m_FilterList)
            {
                if (unitFilterBase.KeepUnit(unit))
                {
                    return true ;
                }
            }
            return false ;
        }

        #endregion
    }
}
