/*
 * Keeps shootable units whose people is on a team with the reference unit's people.
 */
using Common;
using Common.Generic;
using Common.Interface;
using Common.Unit;
namespace Common . Filter
{
    public class TUnitFilterFriend : TUnitFilterBase
    {
        #region Members

        private TUnit m_Unit ;
        #endregion
        
        #region Init

        public TUnitFilterFriend(TUnit unit)
        {
            m_Unit = unit ;
        }
        #endregion
        
        #region Not : & notation

        public override bool KeepUnit(TUnit unit)
        {
            // Unshootable units are dropped even when they are friendly.
            return unit.UnitType.IsShootable && m_Unit.People.IsTeamWith(unit.People) ;
        }
        #endregion
    }
}
