using System;
using Common.CommandBase;
using Common.Geom;
using Common.ODX;
using Common.RealTime;
using Common.World;

namespace Client.CommandRendering
{
	/// <summary>
	/// Launches the one of its eight actions that matches the direction the unit faces, in sectors
	/// of 45 degrees; Y positive is south, as for the eight-direction animations. Without a unit
	/// the east action is taken.
	/// </summary>
	[ODXDoc(Name = "8 directions", Tip = "Launch the action matching the direction the unit faces.")]
	public class TCommand8Directions : TCommand
	{
		[ODXAttribute]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Action when facing north.")]
		public TCommand CommandN;
		[ODXAttribute]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Action when facing north-west.")]
		public TCommand CommandNW;
		[ODXAttribute]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Action when facing west.")]
		public TCommand CommandW;
		[ODXAttribute]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Action when facing south-west.")]
		public TCommand CommandSW;
		[ODXAttribute]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Action when facing south.")]
		public TCommand CommandS;
		[ODXAttribute]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Action when facing south-east.")]
		public TCommand CommandSE;
		[ODXAttribute]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Action when facing east.")]
		public TCommand CommandE;
		[ODXAttribute]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Action when facing north-east.")]
		public TCommand CommandNE;

		public TCommand8Directions()
		{
		}

		/// <summary>
		/// Clockwise from east, so that sector k covers the angles around k * 45 degrees.
		/// </summary>
		private TCommand[] Commands
		{
			get { return new TCommand[] { CommandE, CommandSE, CommandS, CommandSW, CommandW, CommandNW, CommandN, CommandNE }; }
		}

		/// <summary>
		/// A node has no phase of its own; the chosen action carries the timing.
		/// </summary>
		public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
		{
			return null;
		}

		public override bool IsAtomic
		{
			get
			{
				foreach (TCommand command in Commands)
				{
					if (!command.IsAtomic)
					{
						return false;
					}
				}
				return true;
			}
		}

		public override TTimeInterval GetScheduleData()
		{
			TTimeInterval timeInterval = CommandE.GetScheduleData();
			foreach (TCommand command in Commands)
			{
				timeInterval = timeInterval.OrWith(command.GetScheduleData());
			}
			return timeInterval;
		}

		public override TRuntimeCmd CreateRuntimeCmd()
		{
			return new TRuntimeCmd8Directions(this);
		}

		public override void ExecuteAtomic(IContextGetter contextGetter)
		{
			GetCommand(contextGetter).ExecuteAtomic(contextGetter);
		}

		public TCommand GetCommand(IContextGetter contextGetter)
		{
			TVector2D direction = (contextGetter.Unit != null) ? contextGetter.Unit.Orientation2D : new TVector2D(1, 0);
			int sector = (int)Math.Round(Math.Atan2(direction.Y, direction.X) / (Math.PI / 4));
			return Commands[(sector + 8) % 8];
		}
	}

	/// <summary>
	/// Runs the chosen action and ends with it; killing it kills the action.
	/// </summary>
	public class TRuntimeCmd8Directions : TRuntimeCmd, IOnKillableElementKilled
	{
		private TKillableRefWithEvent<TRuntimeCmd> m_RuntimeCmdRef;

		public TRuntimeCmd8Directions(TCommand8Directions command)
			: base(command)
		{
		}

		public override void Run(IContextGetter contextGetter)
		{
			TCommand command = (Command as TCommand8Directions).GetCommand(contextGetter);
			m_RuntimeCmdRef = new TKillableRefWithEvent<TRuntimeCmd>(this);
			TRuntimeCmd runtimeCmd = command.CreateRuntimeCmd();
			m_RuntimeCmdRef.Set(runtimeCmd);
			runtimeCmd.Run(contextGetter);
		}

		public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
		{
			if (!Killed)
			{
				Kill();
			}
		}

		protected override void OnKilled()
		{
			base.OnKilled();
			if (m_RuntimeCmdRef != null && m_RuntimeCmdRef.Get() != null)
			{
				m_RuntimeCmdRef.Get().Kill();
			}
		}
	}
}
