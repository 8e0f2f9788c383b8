using System.Collections.Generic;

using Common.Generic;
using Common.ODX;
using Common.World;
using Common.Unit;

namespace Common.CommandBase
{
	/// <summary>
	/// A TCommandWithLocalVariable is a command atomic which is containing TCommandAtomic.
	/// This is some sort of sub-script.
	/// The Command contains some local variable which can be read/write by sub-commands. 
	/// </summary>
	public class TCommandWithLocalVariable : TCommandAtomic
	{
		/// <summary>
		/// Runs inline in list order, all sharing one fresh TLocalVariable.
		/// </summary>
		[ODX]
		public TList<TCommandAtomic> List;

		/// ////////////////////////////////////////////////////////////////////
		public TCommandWithLocalVariable()
		{
		}

		/// ////////////////////////////////////////////////////////////////////
		public override void ExecuteAtomic(IContextGetter contextGetter)
		{
			// A new variable scope for every execution, so values do not carry over between runs.
			TLocalVariable localVariable = new TLocalVariable(contextGetter);

			for (int i = 0; i < List.Count; i++)
			{
				TCommandAtomic a = List[i];
				a.ExecuteAtomic(localVariable);
				// Stops the rest of the list once the outer context has been killed by a step.
				if (contextGetter.Killed)
					return;
			}
		}
	}
}
