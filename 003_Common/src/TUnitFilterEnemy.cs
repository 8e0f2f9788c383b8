/*
 * Keeps units that can be shot and whose people the reference unit's people shoots at.
 */
using Common;
using Common.Generic;
using Common.Interface;
using Common.Unit;
namespace Common . Filter
{
    public class TUnitFilterEnemy : TUnitFilterBase
    {
        #region Members

        private TUnit m_Unit ;
        #endregion
        
        #region Init

        public TUnitFilterEnemy(TUnit unit)
        {
            m_Unit = unit ;
        }
        #endregion
        
        #region Not : & notation

        /// <summary>
        /// Both tests must pass: an unshootable unit is dropped even when its people is hostile.
        /// </summary>
        public override bool KeepUnit(TUnit unit)
        {
            return unit.UnitType.IsShootable && m_Unit.People.ShootAt(unit.People) ;
        }
        #endregion
    }
}
