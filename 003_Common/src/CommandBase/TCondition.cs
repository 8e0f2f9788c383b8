/*
 * An abstract predicate that commands evaluate against a context through IsTrue.
 */
using Common.Unit;
using Common.ODX;
using Common.CommandScript;
using Common.Geom;
using Common.World;

namespace Common.CommandBase
{
	public abstract class TCondition : TSuper
	{
		public TCondition()
		{
		}

		public abstract bool IsTrue(IContextGetter contextGetter);
	}
}
