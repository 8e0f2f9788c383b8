/*
 * Kills one or more orders of the command's unit. A master unit kills the order with OrderId,
 * optionally with every order queued after it, or its whole order list when OrderId is 0. A
 * non-master unit kills only the matching order, then reports the unit through OnUnitUpdated.
 */
using Common.CommandBase;
using Common.ODX;
using Common.Unit;
using Common.World;

namespace Common.CommandProtocol
{
    public class TCommandKillOrder : TCommandAtomicOnUnit
    {
        [ODX]
        public int OrderId;
        [ODX]
        public bool KillAllOrderAfter;

        public TCommandKillOrder()
            : base()
        {
        }

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            TUnit unit_IFP = GetUnit_IFP(contextGetter);
            if (unit_IFP != null)
            {
                // Branches on the unit's own IsMaster, not the world's.
                if (unit_IFP.IsMaster)
                {
                    if (OrderId == 0)
                    {
                        if (unit_IFP.OrderListOrNull != null)
                        {
                            // Always kills the last order and re-reads the count, so the loop
                            // relies on each Kill taking the order out of OrderListOrNull.
                            while (unit_IFP.OrderListOrNull.Count > 0)
                            {
                                unit_IFP.OrderListOrNull[unit_IFP.OrderListOrNull.Count - 1].Kill();
                            }
                        }
                    }
                    else
                    {
                        TOrder orderInfo = unit_IFP.FindOrder(OrderId);
                        if (orderInfo != null)
                        {
                            if (KillAllOrderAfter)
                            {
                                // Kills from the tail back to the target. Example: orders [A, B,
                                // C, D] with OrderId of B kills D, then C, then B below, leaving
                                // [A].
                                while (unit_IFP.OrderListOrNull[unit_IFP.OrderListOrNull.Count - 1] != orderInfo)
                                {
                                    unit_IFP.OrderListOrNull[unit_IFP.OrderListOrNull.Count - 1].Kill();
                                }
                            }

                            orderInfo.Kill();
                        }
                    }
                }
                else
                {
                    TOrder orderInfo = unit_IFP.FindOrder(OrderId);
                    if (orderInfo != null)
                    {
                        orderInfo.Kill();
                    }
                    contextGetter.World.OnUnitUpdated(unit_IFP);
                }
            }
        }
    }
}
