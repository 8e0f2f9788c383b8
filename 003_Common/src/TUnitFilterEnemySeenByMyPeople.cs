/*
 * Works like the enemy filter, but a unit is also kept only when its client data says the
 * reference unit's people sees it.
 */
using Common;
using Common.Generic;
using Common.Interface;
using Common.Unit;
namespace Common . Filter
{
    public class TUnitFilterEnemySeenByMyPeople : TUnitFilterBase
    {
        #region Members

        private TUnit m_Unit ;
        #endregion
        
        #region Init

        public TUnitFilterEnemySeenByMyPeople(TUnit unit)
        {
            m_Unit = unit ;
        }
        #endregion
        
        #region Not : & notation

        public override bool KeepUnit(TUnit unit)
        {
            // The checks run left to right and stop at the first false, so visibility is asked
            // only for shootable hostile units.
            return unit.UnitType.IsShootable && m_Unit.People.ShootAt(unit.People) && unit.UnitClientData.IsUnitSeenByPeople(m_Unit.People) ;
        }
        #endregion
    }
}
