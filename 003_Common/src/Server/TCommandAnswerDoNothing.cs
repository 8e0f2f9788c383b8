/*
 * Answer command whose ExecuteAtomic is empty, so executing it changes nothing.
 */
using Common.World;
using Common.ODX;

namespace Common.Server
{
	public class TCommandAnswerDoNothing : TCommandAnswer
	{
		public TCommandAnswerDoNothing()
		{
		}
		
		public override void ExecuteAtomic(IContextGetter contextGetter)
		{
		}
	}
}
