/*
 * Pairs a typed getter and setter delegate over a TSuper instance, both fixed at construction.
 */
using System;

namespace Common.ODX
{
	public struct TODXTypeDataGetterSetter<TValue> 
	{
		public readonly Func<TSuper, TValue> Getter;
		public readonly Action<TSuper, TValue> Setter;

		public TODXTypeDataGetterSetter(Func<TSuper, TValue> getter, Action<TSuper, TValue> setter)
		{
			this.Getter = getter;
			this.Setter = setter;
		}
	}
}
