/*
 * Runs the branch chosen by TCommandIfThenElse.GetSubCommand and ends when that branch ends. A ref
 * created with this as listener watches the branch, and killing this kills the branch if the ref
 * still holds it.
 */
using Common.World;

namespace Common.CommandBase
{
	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	public class TRuntimeCmdIfThenElse : TRuntimeCmd, IOnKillableElementKilled
	{
		private TKillableRefWithEvent<TRuntimeCmd> m_RuntimeCmdRef;
		/// ////////////////////////////////////////////////////////////////////
		public TRuntimeCmdIfThenElse(TCommandIfThenElse command)
			: base(command)
		{
		}

		/// ////////////////////////////////////////////////////////////////////
		public sealed override void Run(IContextGetter contextGetter)
		{
			// The branch is chosen once per Run from the context at that moment, and later changes
			// do not switch it.
			TCommand command = (Command as TCommandIfThenElse).GetSubCommand(contextGetter);

			m_RuntimeCmdRef = new TKillableRefWithEvent<TRuntimeCmd>(this);
			TRuntimeCmd runtimeCmd = command.CreateRuntimeCmd();
			// Set before Run so the branch is already watched if it ends inside its own Run.
			m_RuntimeCmdRef.Set(runtimeCmd);
			runtimeCmd.Run(contextGetter);
		}

		#region IOnKillableElementKilled Members        
		public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
		{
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
			base.OnKilled();

			// The ref is created only in Run, so it is null if this is killed before running, and
			// Get can be null when nothing is held.
			if (m_RuntimeCmdRef != null && m_RuntimeCmdRef.Get() != null)
				m_RuntimeCmdRef.Get().Kill();
		}
		#endregion

	}
}
