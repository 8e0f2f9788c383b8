/*
 * Answer that updates the client world. It sets the scheduler's pause flag, adjusts game time and
 * speed, then runs the logged commands.
 */
using Common.Base;
using Common.ODX;
using Common.CommandBase;
using Common.CommandProtocol;
using Common.Protocol;
using Common.World;
using Common.Generic;

namespace Common.Server
{
	public class TCommandAnswerWorldUpdate : TCommandAnswer
	{
		[ODX]
		public double GameSpeedMinusOne;
		[ODX]
		public bool GameIsPaused;
		[ODX]
		public TActionLogItem ActionLogItem;

		public TCommandAnswerWorldUpdate()
		{
		}
		
		public override void ExecuteAtomic(IContextGetter contextGetter)
		{
            contextGetter.World.Scheduler.SetIsPaused(GameIsPaused);
            contextGetter.World.Scheduler.AdjustClientGameTimeAndSpeed(ActionLogItem.GameTimeInSeconds,
                GameSpeedMinusOne+1,
                0.001 * contextGetter.World.WorldClientData.MinHalfPing);
			// The logged commands run only after the scheduler has the new time and speed.
			ActionLogItem.CommandList.ExecuteAtomic(contextGetter);		
		}
    }
}
