/*
 * Wraps a single value of any type in a class instance that holds it.
 */
namespace Common.Generic
{
	public class TBox<T>: TSuper
	{
		public T Object;

		public TBox()
		{
			Object = default(T);
		}

		public TBox(T t)
		{
			Object = t;
		}
	}
}
