/*
 * Killable state object that only records the time its wait started.
 */
using Common.CommandBase;
using Common.World;
using Common.RealTime;
using Common.Geom;

namespace Common.CommandIA
{
    public class TCommandWaitTrajectoryIsNotNull_State : TKillable
    {
        public double StartWaitTime;
    }
}
