/*
 * Gives the inherited wait logic its target: the unit's WillBeKilledOnTrajectorySetToNull
 * killable, read from the context on each call.
 */
using Common.World;
using Common.ODX;

namespace Common.CommandIA
{
    public class TCommandWaitTrajectoryIsNull : TCommandWaitKillableIsKilledBase
    {
        public TCommandWaitTrajectoryIsNull()
            : base()
        {
        }

        public override TKillable GetKillable(IContextGetter contextGetter)
        {
            return contextGetter.Unit.WillBeKilledOnTrajectorySetToNull;
        }
}
}
