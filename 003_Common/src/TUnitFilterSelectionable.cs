/*
 * Keeps units whose type is selectable and that their client data reports as visible for the
 * player.
 */
using Common;
using Common.Generic;
using Common.Interface;
using Common.Unit;
namespace Common . Filter
{
    public class TUnitFilterSelectionable : TUnitFilterBase
    {
        #region Init

        public TUnitFilterSelectionable()
        {
        }
        #endregion
        
        #region Not : & notation

        public override bool KeepUnit(TUnit unit)
        {
            // The null check on UnitClientData comes before the visibility call, so units without
            // client data are dropped.
            return unit.UnitType.IsSelectionable && unit.UnitClientData != null && unit.UnitClientData.IsVisibleForPlayer(true) ;
        }
        #endregion
    }
}
