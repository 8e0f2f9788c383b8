/*
 * Gives the order to every unit of a group chosen by a TGroupSelecter, which is resolved against
 * the world each time the command runs.
 */
using Common.CommandBase;
using Common.ODX;
using Common.World;
using Common.CommandScript;
using Common.Unit;
using Common.Interface;
using UnitTemplate.Common;

namespace UnitTemplate.CommandScript
{
    [ODXDoc(Name = "Give Order to Unit", Tip = "Send a new order to units.")]
    public class TCommandGiveOrderToUnit : TAbstractCommandGiveOrderToUnit, IScriptCommand
    {
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Units who will receive new order.")]
        [ODX]
        public TGroupSelecter UnitListSelecter;

        public TCommandGiveOrderToUnit()
            : base()
        {
        }

        public override bool IsValid(TWorld world, out string error)
        {
            error = null;
            // Short-circuit order matters here: if the base check passes but UnitListSelecter is
            // null, false is returned while error still holds whatever base.IsValid left in it.
            return (
                base.IsValid(world, out error) &&
                UnitListSelecter != null && UnitListSelecter.IsValid(world, out error)
            );
        }

        protected override TKillableList<TUnit> GetUnitList(IContextGetter contextGetter)
        {
            // Returns the group's own unit list rather than a copy, so the base loop walks the
            // live list.
            TGroup unitGroup = UnitListSelecter.GetGroup(contextGetter.World);
            return unitGroup.UnitList;
        }
    }
}
