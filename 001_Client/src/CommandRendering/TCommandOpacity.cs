/*
 * Fades the opacity of the current mobile's leef from StartOpacity to EndOpacity over
 * TimeLengthInSeconds. A zero length makes the command atomic, and ExecuteAtomic sets EndOpacity
 * directly. Otherwise each timer tick interpolates by the remaining time, and the runtime command
 * kills itself once the time is up. A leef that is not a TLeefCommon is left unchanged.
 */
using System;
using System.Linq;
using Common.CommandBase;
using Common.World;
using Common.RealTime;
using Common.ODX;
using Common.Geom;

namespace Client.CommandRendering
{
	[ODXDoc(Name = "Change Opacity", Tip = "Change opacity of current Hook's Image.")]
	public class TCommandOpacity : TCommandWithTimer<TKillable>
	{
		[ODXAttribute]
		[ODXConstraintIsDoubleBorne(Min = 0.0, Max = 1.0, Tip="Opacity at start (0 = transparent).")]
		public double StartOpacity;

		[ODXAttribute]
		[ODXConstraintIsDoubleBorne(Min = 0.0, Max = 1.0, Tip="Opacity at end (0 = transparent).")]
		public double EndOpacity;

		[ODXAttribute]
		[ODXConstraintIsDoublePositiveOrZero(Tip = "Time to change Opacity.")]
		public double TimeLengthInSeconds;

		public TCommandOpacity()
			: base()
		{
		}

		public override Boolean IsAtomic
		{
			get { return (TimeLengthInSeconds == 0.0);  }
		}

		public override void ExecuteAtomic(IContextGetter contextGetter)
		{
			TMobile mobile = contextGetter.Mobile;
			if (mobile.LeefOrNull is Client.View.TLeefCommon)
				(mobile.LeefOrNull as Client.View.TLeefCommon).SetOpacity(EndOpacity);
		}

		public override double OnTimerReturnWaitingTime(Boolean isFirstTimer, IContextGetter contextGetter, TRuntimeCmdWithTimer<TKillable> runtimeCmdWithTimer)
		{
			// Remaining time is measured from the runtime command's start time, not by counting
			// ticks.
			double lengthRemainingInSeconds = runtimeCmdWithTimer.StartGameTimeInSeconds + TimeLengthInSeconds - contextGetter.World.Scheduler.GameTimeInSeconds;
			TMobile mobile = contextGetter.Mobile;

			if (lengthRemainingInSeconds <= 0)
			{
				if (mobile.LeefOrNull is Client.View.TLeefCommon)
					(mobile.LeefOrNull as Client.View.TLeefCommon).SetOpacity(EndOpacity);
				// The exact end value is set before the runtime command kills itself.
				runtimeCmdWithTimer.Kill();
				return (WAIT_INFINITE);
			}
			else
			{
				// Interpolates back from the end value; for example Start 1, End 0, a 2 s length
				// and 0.5 s remaining give 0 + 1 * 0.25 = 0.25.
				double opacity = EndOpacity + (StartOpacity - EndOpacity) * (lengthRemainingInSeconds / TimeLengthInSeconds);
				if (mobile.LeefOrNull is Client.View.TLeefCommon)
					(mobile.LeefOrNull as Client.View.TLeefCommon).SetOpacity(opacity);
				// Visible or unit-less mobiles refresh almost every frame; hidden ones refresh
				// every 0.1 to 0.2 s, but never wait past the end time.
				if ((contextGetter.Unit == null) || (contextGetter.Unit.UnitClientData.IsVisibleForPlayer(true)))
					return (0.0001);
				return (Math.Min(0.1 + RandomDoubleBetweenZeroAndOne() * 0.1, lengthRemainingInSeconds));
			}
		}

		public override TKillable InitUserData(IContextGetter contextGetter, TRuntimeCmdWithTimer<TKillable> runtimeCmdWithTimer)
		{
			return (null);
		}

		public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
		{
			return (contextGetter.World.Scheduler.PhaseRenderingGeom);
		}

		public override TTimeInterval GetScheduleData()
		{
			return (TTimeInterval.CreateInterval(TimeLengthInSeconds, TimeLengthInSeconds));
		}
	}
}
