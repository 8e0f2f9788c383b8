/*
 * Accepts every unit; FilterList with this filter returns all units in their order.
 */
using Common;
using Common.Generic;
using Common.Interface;
using Common.Unit;
namespace Common . Filter
{
    public class TUnitFilterKeepAll : TUnitFilterBase
    {
        #region Not : & notation

        public override bool KeepUnit(TUnit unit)
        {
            return true ;
        }
        #endregion
    }
}
