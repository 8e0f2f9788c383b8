/*
 * Runs CommandTimeOut first and, when it ends, runs CommandToLaunch; the whole command ends when
 * CommandToLaunch ends. If this is killed before CommandToLaunch was started, OnKilled still runs
 * CommandToLaunch once and kills it right away, as long as the context and unit are alive, so its
 * immediate effects happen either way. m_IsLaunched is the state shared by the callback and
 * OnKilled that tells which of the two stages is active.
 */
using Common.RealTime;
using Common.Interface;
using Common.Geom;
using Common.World;

namespace Common.CommandBase
{
	public class TCommandWaitTimeOutOrKilled : TCommand
	{
		/// <summary>
		/// First stage. Its end is what triggers CommandToLaunch.
		/// </summary>
		public TCommand CommandTimeOut;
		/// <summary>
		/// Second stage. It runs after CommandTimeOut ends, or briefly from OnKilled if this is
		/// killed earlier.
		/// </summary>
		public TCommand CommandToLaunch;

		/// ////////////////////////////////////////////////////////////////////
		public TCommandWaitTimeOutOrKilled()
		{
		}

		/// ////////////////////////////////////////////////////////////////////
		public override TRuntimeCmd CreateRuntimeCmd()
		{
			return new TRuntimeCmdWaitTimeOutOrKilled(this);
		}

		/// ////////////////////////////////////////////////////////////////////
		public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
		{
			return contextGetter.World.Scheduler.PhaseAI;
		}

		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		public override bool IsAtomic
		{
			get { return false; }
		}

		/// ////////////////////////////////////////////////////////////////////
		public override TTimeInterval GetScheduleData()
		{
			// Total time depends on both sub-commands and on when this gets killed, so it is
			// unknown.
			return TTimeInterval.CreateUnknown();
		}

		/// ////////////////////////////////////////////////////////////////////
	}

	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	public class TRuntimeCmdWaitTimeOutOrKilled : TRuntimeCmd, IOnKillableElementKilled
	{
		private TKillableRefWithEvent<TRuntimeCmd> m_RuntimeCmdRef;
		private IContextGetter m_ContextGetter;
		/// <summary>
		/// Set to true just before CommandToLaunch starts. It lets the callback tell the end of the
		/// first child from the end of the second.
		/// </summary>
		private bool m_IsLaunched;

		/// ////////////////////////////////////////////////////////////////////
		public TRuntimeCmdWaitTimeOutOrKilled(TCommand command)
			: base(command)
		{
			m_RuntimeCmdRef = new TKillableRefWithEvent<TRuntimeCmd>(this);
		}

		/// ////////////////////////////////////////////////////////////////////
		public override void Run(IContextGetter contextGetter)
		{
			m_ContextGetter = contextGetter;

			// The context is kept because CommandToLaunch is started later from the callback,
			// which only receives the killed element.
			TRuntimeCmd runtimeCmd = (Command as TCommandWaitTimeOutOrKilled).CommandTimeOut.CreateRuntimeCmd();
			m_RuntimeCmdRef.Set(runtimeCmd);
			runtimeCmd.Run(contextGetter);
		}

		/// ////////////////////////////////////////////////////////////////////
		#region IOnKillableElementKilled Members
		/// ////////////////////////////////////////////////////////////////////
		public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
		{
			// The second child has ended, so the whole command is finished.
			if (m_IsLaunched)
			{
				if (!Killed)
					Kill();
			}
			else
			{
				// The first child has ended. Start CommandToLaunch if the context is still alive;
				// otherwise end here.
				if (!Killed)
				{
					if (!m_ContextGetter.Killed)
					{
						// The flag is set before Run so that, if CommandToLaunch ends or kills
						// this within its own Run, the callback and OnKilled treat it as the
						// second stage and do not start it again. Reusing m_RuntimeCmdRef makes
						// the ref watch the new child.
						m_IsLaunched = true;
						TRuntimeCmd runtimeCmd = (Command as TCommandWaitTimeOutOrKilled).CommandToLaunch.CreateRuntimeCmd();
						m_RuntimeCmdRef.Set(runtimeCmd);
						runtimeCmd.Run(m_ContextGetter);
					}
					else
						Kill();
				}
			}
		}
		#endregion

		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		#region protected methods
		protected override void OnKilled()
		{
			base.OnKilled();

			// Check if ContextGetter is still alive.. if the unit where this command is used isn't already dead for example
			if (!m_IsLaunched && !m_ContextGetter.Killed && m_ContextGetter.Unit != null && !m_ContextGetter.Unit.Killed)
			{
				// Reached only when this was killed before stage two started and the context and
				// unit are alive. CommandToLaunch runs once so its immediate effects happen, then
				// is killed if still running. It is not put in the ref, so its end triggers no
				// callback here.
				TRuntimeCmd runtimeCmd = (Command as TCommandWaitTimeOutOrKilled).CommandToLaunch.CreateRuntimeCmd();
				runtimeCmd.Run(m_ContextGetter);
				if (!runtimeCmd.Killed)
					runtimeCmd.Kill();
			}
		}
		#endregion
		
		



	}
}
