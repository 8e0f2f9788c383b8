/*
 * Runs the children of a TCommandConcurrent together and ends when the first of them ends.
 * Children still alive after their Run are kept in an event list that calls back here, and
 * OnKilled kills any that are still running. For [Wait 5, Wait 2], both launch; when the 2-second
 * wait ends, the callback kills this, which kills the 5-second wait.
 */
using System.Collections.Generic;

namespace Common.CommandBase
{
	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	public class TRuntimeCmdConcurrent : TRuntimeCmd, IOnKillableElementKilled
	{
		/// <summary>
		/// Created on the first child that survives its Run, and stays null if none does.
		/// </summary>
		private TKillableListWithEvent<TRuntimeCmd> m_RuntimeCmdList;
		/// ////////////////////////////////////////////////////////////////////
		public TRuntimeCmdConcurrent(TCommandConcurrent command)
			: base(command)
		{
		}

		/// ////////////////////////////////////////////////////////////////////
		public sealed override void Run(Common.World.IContextGetter contextGetter)
		{
			TCommandConcurrent commandSequence = (Command as TCommandConcurrent);

			for (int i = 0; i < commandSequence.List.Count; ++i)
			{
				TCommand command = commandSequence.List[i];
				if (command.IsAtomic) // if it's atomic, just execute it.
				{
					// An atomic child completes at once and counts as the first to finish, so
					// later children never launch. For [Wait 5, Atomic A, Wait 2], Wait 5 starts,
					// A runs, then this is killed along with Wait 5, and Wait 2 never starts.
					command.ExecuteAtomic(contextGetter);
					Kill();
					return;
				}

				// It's a non atomic command, launch it with event.
				TRuntimeCmd runtimeCmd = command.CreateRuntimeCmd();
				runtimeCmd.Run(contextGetter);
				if (!runtimeCmd.Killed)
				{
					if (m_RuntimeCmdList == null)
						m_RuntimeCmdList = new TKillableListWithEvent<TRuntimeCmd>(this);
					m_RuntimeCmdList.Add(runtimeCmd);
				}
				else
				{
					// A child that ended during its own Run also finishes the race immediately.
					Kill();
					return;
				}

				// The Commbat could be Killed, so Kill this one
				if (contextGetter.Killed)
				{
					Kill();
					return;
				}
			}
		}

		#region IOnKillableElementKilled Members        

		/// ////////////////////////////////////////////////////////////////////
		public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
		{
			// The end of any child ends the whole group.
			if (!Killed)
				Kill();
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
			// Children still running are killed after the base teardown.
			base.OnKilled();
			if (m_RuntimeCmdList != null)
				m_RuntimeCmdList.KillAllElements();
		}
		#endregion
	}
}
