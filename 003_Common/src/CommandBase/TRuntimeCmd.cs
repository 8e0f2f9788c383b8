using Common.RealTime;
using Common.World;

namespace Common.CommandBase
{
	/// <summary>
	/// A runtime command is a command which is currently running.
	/// It can wait for a given amount of time, and then do something.
	/// It can also be killed and kill his children.. etc..until a top level command kills the Unit
	/// </summary>
	public abstract class TRuntimeCmd : TKillable
	{
		// ////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Gets the command.
		/// </summary>
		/// <value>The command.</value>
		public TCommand Command
		{
			// The static command this runtime was created from; several runtimes may share one
			// command.
			get
			{
				return m_Command;
			}
		}
		private TCommand m_Command;

		/// ////////////////////////////////////////////////////////////////////
		public TRuntimeCmd(TCommand command)
		{
			// The command is only referenced, never copied, so its fields are read live during
			// Run.
			m_Command = command;
		}

		/// ////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Run the TRuntimeCmd
		/// </summary>
		public abstract void Run(IContextGetter contextGetter);

		/// ////////////////////////////////////////////////////////////////////
		public virtual void WakeUp()
		{
		}
	}

	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	public class TRuntimeCmdSleep : TRuntimeCmd
	{
		/// ////////////////////////////////////////////////////////////////////
		public TRuntimeCmdSleep(TCommand command)
			: base(command)
		{
		}

		/// ////////////////////////////////////////////////////////////////////
		public override void Run(IContextGetter contextGetter)
		{
		}
	}

}
