/*
 * Holds a list of node objects, created empty and exposed by reference through List.
 */
using Common.Generic;

namespace Common.ODX
{
	public class TODXTransaction : TSuper
	{
		TList<TODXNodeObject>	m_Transaction;

		public TList<TODXNodeObject> List
		{
			get
			{
				return m_Transaction;
			}
		}

		public TODXTransaction()
		{
			m_Transaction		= new TList<TODXNodeObject>();
		}
	}
}
