/*
 * Builds number expressions as trees of TNumberGetter nodes: a constant leaf, and nodes that add
 * or multiply two sub-getters. GetNumber evaluates the tree recursively with the same context
 * throughout, so Add(Const 2, Multiply(Const 3, Const 4)) gives 2 + 3 * 4 = 14. Editor attributes
 * require both children of Add and Multiply to be set.
 */
using Common.ODX;
using Common.World;
using Common.Unit;

namespace Common.CommandBase
{
	public abstract class TNumberGetter : TSuper
	{
		public TNumberGetter()
		{
		}

		public abstract double GetNumber(IContextGetter contextGetter);
	}

	/// ********************************************************************
	/// ********************************************************************
	[ODXDoc(Name = "Constant value", Tip = "Constant value.")]
	public class TNumberGetterConst : TNumberGetter
	{
		/// <summary>
		/// The editor only accepts -1000 to 1000. GetNumber returns the value unchanged and ignores
		/// the context.
		/// </summary>
		[ODX]
		[ODXConstraintIsDoubleBorne(Tip = "Value", Min = -1000, Max = 1000)]
		public double Value;

		/// ////////////////////////////////////////////////////////////////////
		public TNumberGetterConst()
		{
		}

		/// ////////////////////////////////////////////////////////////////////
		public override double GetNumber(IContextGetter contextGetter)
		{
			return Value;
		}
	}

	/// ********************************************************************
	/// ********************************************************************
	[ODXDoc(Name = "Add", Tip = "Add two values.")]
	public class TNumberGetterAdd : TNumberGetter
	{
		[ODX]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Element 1")]
		public TNumberGetter NumberGetter1;

		[ODX]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Element 2")]
		public TNumberGetter NumberGetter2;

		/// ////////////////////////////////////////////////////////////////////
		public TNumberGetterAdd()
		{
		}

		/// ////////////////////////////////////////////////////////////////////
		public override double GetNumber(IContextGetter contextGetter)
		{
			// The left child is evaluated before the right, and both get the same context. Results
			// are not held to the constant's range, so 1000 + 1000 gives 2000.
			return NumberGetter1.GetNumber(contextGetter) + NumberGetter2.GetNumber(contextGetter);
		}
	}

	/// ********************************************************************
	/// ********************************************************************
	[ODXDoc(Name = "Multiply", Tip = "Multiply two values.")]
	public class TNumberGetterMultiply : TNumberGetter
	{
		[ODX]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Element 1")]
		public TNumberGetter NumberGetter1;

		[ODX]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Element 2")]
		public TNumberGetter NumberGetter2;

		/// ////////////////////////////////////////////////////////////////////
		public TNumberGetterMultiply()
		{
		}

		/// ////////////////////////////////////////////////////////////////////
		public override double GetNumber(IContextGetter contextGetter)
		{
			// Same evaluation order and context as Add. Products can go far outside the constant's
			// range: -1000 * 1000 gives -1000000.
			return NumberGetter1.GetNumber(contextGetter) * NumberGetter2.GetNumber(contextGetter);
		}
	}
}
