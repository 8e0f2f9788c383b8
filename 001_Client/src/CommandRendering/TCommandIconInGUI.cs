using Common.CommandBase;
using Common.ODX;
using Common.RealTime;
using Common.World;

namespace Client.CommandRendering
{
	/// <summary>
	/// Shows an icon in the in-game interface, with an optional countdown, for as long as its
	/// runtime lives: it never ends on its own, a parent or the owner's death kills it.
	/// </summary>
	[ODXDoc(Name = "Icon in GUI", Tip = "Display an icon in the interface while the action runs.")]
	public class TCommandIconInGUI : TCommand
	{
		[ODXAttribute]
		[ODXConstraintIsImage(Tip = "Icon to display.")]
		public int Image;

		[ODXAttribute]
		[ODXConstraintIsBoolean(Tip = "If checked, the remaining seconds are displayed on the icon.")]
		public bool DisplayCountdown;

		[ODXAttribute]
		[ODXConstraintIsDoublePositiveOrZero(Tip = "Countdown length in seconds.")]
		public double CountdownStart;

		/// <summary>
		/// Game time in seconds the countdown starts from.
		/// </summary>
		public double GameTimeStart;

		public TCommandIconInGUI()
		{
		}

		public override bool IsAtomic
		{
			get { return false; }
		}

		public override TRuntimeCmd CreateRuntimeCmd()
		{
			return new TRuntimeCmdIconInGUI(this);
		}

		public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
		{
			return contextGetter.World.Scheduler.PhaseRenderingGeom;
		}

		public override TTimeInterval GetScheduleData()
		{
			return TTimeInterval.CreateInfinite();
		}
	}
}
