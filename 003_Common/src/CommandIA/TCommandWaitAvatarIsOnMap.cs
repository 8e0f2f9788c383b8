/*
 * Waits in the AI scheduler phase until the world contains an avatar unit, polling every 0.3 to
 * 0.5 seconds. Once the avatar lookup returns a unit, the command kills its runtime and asks for
 * no further timer.
 */
using Common.CommandBase;
using Common.RealTime;
using Common.World;
using Common.Helper;

namespace Common.CommandIA
{
    public class TCommandWaitAvatarIsOnMap : TCommandWithTimer<TKillable>
    {
        public TCommandWaitAvatarIsOnMap()
        {
        }

        public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
        {
            return contextGetter.World.Scheduler.PhaseAI;
        }

        public override double OnTimerReturnWaitingTime(bool isFirstTimer, IContextGetter contextGetter, TRuntimeCmdWithTimer<TKillable> runtimeCmdWithTimer)
        {
            var avatarUnit = THelperAvatar.FindAvatar_IFP(contextGetter.World);
            if (avatarUnit != null)
            {
                runtimeCmdWithTimer.Kill();
                return WAIT_INFINITE;
            }
            return 0.3 + TSuper.RandomDoubleBetweenZeroAndOne() * 0.2;
        }

        public override TKillable InitUserData(IContextGetter contextGetter, TRuntimeCmdWithTimer<TKillable> runtimeCmdWithTimer)
        {
            return null;
        }
    }
}
