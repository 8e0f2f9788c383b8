/*
 * Keeps units whose people id equals the id given at construction; no shootable check is made.
 */
using Common;
using Common.Generic;
using Common.Interface;
using Common.Unit;
namespace Common . Filter
{
    public class TUnitFilterMyPeople : TUnitFilterBase
    {
        #region Members

        private int m_PeopleId ;
        #endregion
        
        #region Init

        public TUnitFilterMyPeople(int idPeople)
        {
            m_PeopleId = idPeople ;
        }
        #endregion
        
        #region Not : & notation

        public override bool KeepUnit(TUnit unit)
        {
            return unit.People.Id == m_PeopleId ;
        }
        #endregion
    }
}
