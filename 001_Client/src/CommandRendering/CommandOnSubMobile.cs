/*
 * Runs a sub-command on a newly created child mobile and gets rid of that child when the
 * sub-command ends. In the atomic path, ExecuteAtomic creates the child, launches the command and
 * kills the child at once. Otherwise TRuntimeCmdOnSubMobile keeps the child and a killable
 * reference to the launched runtime command, and killing either side tears down the other.
 * Atomicity and scheduling mirror the sub-command, and a null sub-command counts as atomic.
 */
using System;
using Common.CommandBase;
using Common.World;
using Common.Geom;
using Common.RealTime;
using Common.ODX;

namespace Client.CommandRendering
{
	[ODXDoc(Name = "Create Hook", Tip = "Create a new Hook, attached to parent, and launch an action on it. Destroy it when the action is completed.")]
	public class TCommandOnSubMobile : TCommandWithSubCommand
	{
		[ODXAttribute]
		[ODXConstraintIsBoolean(Tip = "If checked, content will never be rotated.")]
		public Boolean DoNotRotate;

		[ODXAttribute]
		[ODXConstraintIsBoolean(Tip = "If checked, content will never be scaled.")]
		public Boolean DoNotScale;

		[ODXAttribute]
		[ODXConstraintIsIntBorne(Tip = ">0 is foreground compared to parent, <0 is background.", Min = -10, Max = 10)]
		public Int32 DeltaZIndex;

		public TCommandOnSubMobile()
			: base()
		{
		}

		public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
		{
			return (contextGetter.World.Scheduler.PhaseRenderingGeom);
		}

		public override Boolean IsAtomic
		{
			get
			{
				// Atomic when the sub-command is null or is itself atomic.
				return ((Command == null) || (Command.IsAtomic));
			}
		}

		public override TTimeInterval GetScheduleData()
		{
			if (Command == null)
				return (TTimeInterval.CreateAtomic());
			return (Command.GetScheduleData());
		}

		public sealed override TRuntimeCmd CreateRuntimeCmd()
		{
			return new TRuntimeCmdOnSubMobile(this);
		}

		public override void ExecuteAtomic(IContextGetter contextGetter)
		{
			// CreateSon receives the negated flags, so DoNotRotate = true passes false as the
			// rotate argument; the same holds for scaling.
			TMobile subMobile = contextGetter.Mobile.CreateSon(!DoNotRotate, !DoNotScale);
			subMobile.DeltaZIndex = DeltaZIndex;
			subMobile.LaunchCommand(Command);
			subMobile.Kill();
		}
	}

	public class TRuntimeCmdOnSubMobile : TRuntimeCmd, IOnKillableElementKilled
	{
		private TMobile m_Mobile;
		private TKillableRefWithEvent<TRuntimeCmd> m_RuntimeCmdRef;

		// Properties
		public TMobile Mobile
		{
			get { return (m_Mobile); }
		}

		// Constructors/destructors
		public TRuntimeCmdOnSubMobile(TCommandOnSubMobile command)
			: base(command)
		{
		}

		// Virtual methods
		public override void Run(IContextGetter contextGetter)
		{
			m_Mobile = contextGetter.Mobile.CreateSon(!(Command as TCommandOnSubMobile).DoNotRotate, !(Command as TCommandOnSubMobile).DoNotScale);
			m_Mobile.DeltaZIndex = (Command as TCommandOnSubMobile).DeltaZIndex;
			TRuntimeCmd runtimeCmd = m_Mobile.LaunchCommand((Command as TCommandOnSubMobile).Command);
			// If LaunchCommand returns null there is nothing to wait for, so the wrapper kills
			// itself at once, and OnKilled then kills the child mobile.
			if (runtimeCmd != null)
			{
				// The reference is given this object as its listener, so when the launched command
				// dies OnKillableElementKilled kills this runtime command as well.
				m_RuntimeCmdRef = new TKillableRefWithEvent<TRuntimeCmd>(this);
				m_RuntimeCmdRef.Set(runtimeCmd);
			}
			else
				Kill();
		}

		protected override void OnKilled()
		{
			// The Killed checks stop teardown from killing objects that are already dead, for
			// example when the inner command's death triggered this kill.
			if (!m_Mobile.Killed)
				m_Mobile.Kill();
			if ((m_RuntimeCmdRef != null) && (m_RuntimeCmdRef.Get() != null))
				m_RuntimeCmdRef.Get().Kill();
			base.OnKilled();
		}

		public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
		{
			if (!Killed)
				Kill();
		}
	}
}
