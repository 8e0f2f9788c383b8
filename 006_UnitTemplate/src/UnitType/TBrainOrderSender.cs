/*
 * Brain that always sends its unit into the send-order state of its TUnitTypeOrderSender unit
 * type, with no state parameter.
 */
using Common;
using Common.CommandBase;
using Common.CommandIA;
using Common.Geom;
using Common.Unit;
using Common.World;
using Message.Ressource;

using Message.Unit;
using Message.Interface;

using Common.Helper;
using Common.Generic;

namespace UnitTemplate.UnitType
{
    public class TBrainOrderSender : TBrain
    {
        #region Constructors
        public TBrainOrderSender()
        {
        }
        #endregion Constructors

        protected override TStateType LaunchThink(TUnit unit, out TStateParam stateParam)
        {
            // Orders, position and surroundings are never looked at, so every think gives the same
            // state.
            TUnitTypeOrderSender unitType = unit.UnitType as TUnitTypeOrderSender;
            stateParam = null;
            return unitType.StateSendOrder;
        }

    }

}
