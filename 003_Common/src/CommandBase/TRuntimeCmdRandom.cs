/*
 * Runs one child picked by TCommandRandom.GetRandomCommand and ends when that child ends. A ref
 * created with this as listener watches the child, and OnKilled kills the child if the ref still
 * holds it.
 */
using Common.World;

namespace Common.CommandBase
{
	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	public class TRuntimeCmdRandom : TRuntimeCmd, IOnKillableElementKilled
	{
		private TKillableRefWithEvent<TRuntimeCmd> m_RuntimeCmdRef;

		/// ////////////////////////////////////////////////////////////////////
		public TRuntimeCmdRandom(TCommandRandom command)
			: base(command)
		{
		}

		/// ////////////////////////////////////////////////////////////////////
		public sealed override void Run(IContextGetter contextGetter)
		{
			// Picked once per Run. Each new runtime, such as one per iteration of a repeat, picks
			// again.
			TCommand command = (Command as TCommandRandom).GetRandomCommand();

			m_RuntimeCmdRef = new TKillableRefWithEvent<TRuntimeCmd>(this);
			TRuntimeCmd runtimeCmd = command.CreateRuntimeCmd();
			// Set before Run so the child is already watched if it ends inside its own Run.
			m_RuntimeCmdRef.Set(runtimeCmd);
			runtimeCmd.Run(contextGetter);
		}

		#region IOnKillableElementKilled Members

		/// ////////////////////////////////////////////////////////////////////
		public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
		{
			// The end of the child ends this command, unless it was already killed.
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

			// The ref is created only in Run, so both it and the held child can be null here.
			if (m_RuntimeCmdRef != null && m_RuntimeCmdRef.Get() != null)
				m_RuntimeCmdRef.Get().Kill();
		}
		#endregion

	}
}
