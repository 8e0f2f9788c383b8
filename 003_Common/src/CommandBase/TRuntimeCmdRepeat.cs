/*
 * Runs the command of a TCommandRepeat Number times in a row, starting each run only after the
 * previous one ends. The callback counts down m_NbToLaunch and, before each relaunch, checks the
 * optional ExitIfConditionIsTrue, ending early when it is true.
 */
using Common.World;


namespace Common.CommandBase
{
	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	public class TRuntimeCmdRepeat : TRuntimeCmd, IOnKillableElementKilled
	{
		private TKillableRefWithEvent<TRuntimeCmd> m_RuntimeCmdRef;
		private IContextGetter m_ContextGetter;
		private int m_NbToLaunch;

		/// ////////////////////////////////////////////////////////////////////
		public TRuntimeCmdRepeat(TCommandRepeat command)
			: base(command)
		{
		}

		/// ////////////////////////////////////////////////////////////////////
		public sealed override void Run(Common.World.IContextGetter contextGetter)
		{
			m_ContextGetter = contextGetter;
			// Counts the launches left after the first. With Number 3: Run launches #1 with 2
			// left; #1 ends, leaving 1, and #2 launches; #2 ends, leaving 0, and #3 launches; #3
			// ends with 0 left and this is killed. That makes three runs.
			m_NbToLaunch = (Command as TCommandRepeat).Number - 1;

			RunCommand();
		}

		/// ////////////////////////////////////////////////////////////////////
		private void RunCommand()
		{
			// A fresh ref per launch, so each child has its own watcher.
			m_RuntimeCmdRef = new TKillableRefWithEvent<TRuntimeCmd>(this);
			TRuntimeCmd runtimeCmd = (Command as TCommandRepeat).Command.CreateRuntimeCmd();
			m_RuntimeCmdRef.Set(runtimeCmd);
			runtimeCmd.Run(m_ContextGetter);
		}

		#region IOnKillableElementKilled Members
		/// ////////////////////////////////////////////////////////////////////
		public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
		{
			// Cleared first so OnKilled does not try to kill the child that just ended.
			m_RuntimeCmdRef = null;
			if (m_NbToLaunch == 0)
			{
				if (!Killed)
					Kill();
			}
			else
			{
				--m_NbToLaunch;
				if (!Killed)
				{
					// The exit condition is checked only between runs, never before the first.
					// When it is null, the command always relaunches.
					if ((Command as TCommandRepeat).ExitIfConditionIsTrue == null)
						RunCommand();
					else if (!(Command as TCommandRepeat).ExitIfConditionIsTrue.IsTrue(m_ContextGetter))
						RunCommand();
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
		/// ////////////////////////////////////////////////////////////////////
		#region protected methods
		/// ////////////////////////////////////////////////////////////////////
		protected override void OnKilled()
		{
			base.OnKilled();
			// Kills the child currently running, if any.
			if (m_RuntimeCmdRef != null && m_RuntimeCmdRef.Get() != null)
				m_RuntimeCmdRef.Get().Kill();
		}
		#endregion

	}
}
