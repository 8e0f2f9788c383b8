/*
 * Runs the children of a TCommandSequence in order, with one non-atomic child running at a time.
 * RunAtomicAndLaunchFirstNotAtomic executes consecutive atomic children inline and launches the
 * next non-atomic one. The callback calls it again when that child ends, and once the index passes
 * the end of the list this kills itself. For [A1, A2, Wait 2, A3], Run executes A1 and A2 and
 * starts the wait; when the wait ends, A3 runs and the sequence ends.
 */
using System.Collections.Generic;

using Common.Generic;
using Common.World;

namespace Common.CommandBase
{
	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	public class TRuntimeCmdSequence : TRuntimeCmd, IOnKillableElementKilled
	{
		/// <summary>
		/// Index of the next command to run. It always points past the child that was launched.
		/// </summary>
		private int m_IndiceCurrentCommand;
		private TKillableRefWithEvent<TRuntimeCmd> m_RuntimeCmdRef;
		private IContextGetter m_ContextGetter;

		/// ////////////////////////////////////////////////////////////////////
		public TRuntimeCmdSequence(TCommandSequence command)
			: base(command)
		{
		}

		/// ////////////////////////////////////////////////////////////////////
		public sealed override void Run(Common.World.IContextGetter contextGetter)
		{
			m_ContextGetter = contextGetter;

			m_IndiceCurrentCommand = 0;
			RunAtomicAndLaunchFirstNotAtomic();
		}

		/// ////////////////////////////////////////////////////////////////////
		private void RunAtomicAndLaunchFirstNotAtomic()
		{
			TCommandSequence commandSequence = (Command as TCommandSequence);
			TList<TCommand> list = commandSequence.List;
			//j'enleve les premieres commandes atomiques tout de suite
			while (list.Count > m_IndiceCurrentCommand && list[m_IndiceCurrentCommand].IsAtomic)
			{
				// Checked before each atomic child, so if a previous one killed the context, the
				// sequence stops and ends.
				if (m_ContextGetter.Killed)
				{
					Kill();
					return;
				}
				list[m_IndiceCurrentCommand].ExecuteAtomic(m_ContextGetter);
				m_IndiceCurrentCommand++;
			};

			//puis je les execute
			if (list.Count > m_IndiceCurrentCommand)
			{
				// A fresh ref per launched child.
				m_RuntimeCmdRef = new TKillableRefWithEvent<TRuntimeCmd>(this);
				TRuntimeCmd runtimeCmd = list[m_IndiceCurrentCommand].CreateRuntimeCmd();
				m_RuntimeCmdRef.Set(runtimeCmd);
				// Advanced before Run, so if the child ends within its own Run, the callback
				// continues from the next command instead of relaunching this one.
				m_IndiceCurrentCommand++;
				runtimeCmd.Run(m_ContextGetter);
			}
			else if (!Killed)
				Kill();
		}

		#region IOnKillableElementKilled Members
		/// ////////////////////////////////////////////////////////////////////
		public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
		{
			// Cleared so OnKilled will not kill the child that just ended. A dead context ends the
			// sequence instead of running the remaining commands.
			m_RuntimeCmdRef = null;
			if (!Killed && m_ContextGetter.Killed)
				Kill();
			else if (!Killed)
				RunAtomicAndLaunchFirstNotAtomic();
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
