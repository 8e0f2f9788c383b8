/*
 * A runtime wrapper for atomic commands: it runs the command's ExecuteAtomic in one call and then
 * ends.
 */
namespace Common.CommandBase
{
	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	public class TRuntimeCmdAtomic : TRuntimeCmd
	{
		/// ////////////////////////////////////////////////////////////////////
		public TRuntimeCmdAtomic(TCommandAtomic command)
			: base(command)
		{
		}

		/// ////////////////////////////////////////////////////////////////////
		public sealed override void Run(Common.World.IContextGetter contextGetter)
		{
			(Command as TCommandAtomic).ExecuteAtomic(contextGetter);
			// Killing right away marks the command finished inside Run, so a parent watching it
			// sees it end before Run returns.
			Kill();
		}
	}

}
