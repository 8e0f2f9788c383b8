/*
 * Starts every child of a TCommandParallel in one pass and ends only after all of them have ended.
 * Atomic children run inline. Non-atomic children that survive their Run go into an event list,
 * and its callback kills this once the list is empty after everything was launched. For [Atomic A,
 * Wait 1, Wait 3], A runs immediately and this ends when the 3-second wait ends.
 */
using System.Collections.Generic;

namespace Common.CommandBase
{
	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	public class TRuntimeCmdParallel : TRuntimeCmd, IOnKillableElementKilled
	{
		private TKillableListWithEvent<TRuntimeCmd> m_RuntimeCmdList;
		private bool m_AllLaunched;

		/// ////////////////////////////////////////////////////////////////////
		public TRuntimeCmdParallel(TCommandParallel command)
			: base(command)
		{
			m_AllLaunched = false;
		}

		/// ////////////////////////////////////////////////////////////////////
		public sealed override void Run(Common.World.IContextGetter contextGetter)
		{
			TCommandParallel commandParallel = (Command as TCommandParallel);

			for (int indice = 0; indice < commandParallel.List.Count; ++indice)
			{
				TCommand command = commandParallel.List[indice];
				// Atomic children finish here and never delay the end of the group.
				if (command.IsAtomic)
					command.ExecuteAtomic(contextGetter);
				else
				{
					TRuntimeCmd runtimeCmd = command.CreateRuntimeCmd();
					runtimeCmd.Run(contextGetter);

					// Children that ended during their own Run are not tracked.
					if (!runtimeCmd.Killed)
					{
						if (m_RuntimeCmdList == null)
							m_RuntimeCmdList = new TKillableListWithEvent<TRuntimeCmd>(this);
						m_RuntimeCmdList.Add(runtimeCmd);
					}
				}

				// Checked after each child, since a child may kill the context; the remaining
				// children then never start.
				if (contextGetter.Killed)
				{
					Kill();
					return;
				}
			}

			// at this point all the command have been launched.
			if (m_RuntimeCmdList == null || m_RuntimeCmdList.Count == 0)
				Kill();

			// Set only after the loop, so a child ending while later ones are still being launched
			// cannot see an empty list and end this early. From here on, the callback ends this
			// when the tracked list reaches zero.
			m_AllLaunched = true;
		}

		#region IOnKillableElementKilled Members

		/// ////////////////////////////////////////////////////////////////////
		public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
		{
			// when it's killed, check if all child are killed !
			if (!Killed && m_AllLaunched && m_RuntimeCmdList.Count == 0)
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
			base.OnKilled();
			// Killing the group kills any children still running.
			if (m_RuntimeCmdList != null)
				m_RuntimeCmdList.KillAllElements();
		}
		#endregion
	}
}
