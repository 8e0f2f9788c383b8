/*
 * Splits one map over several dictionaries, each guarded by its own lock, so operations on keys in
 * different stripes do not wait for each other. Every access picks its stripe from the key's hash
 * code.
 */
namespace Common.Generic
{
	public class TDicoMultiThread<T, U>: TSuper
	{
		private TDictionary<T, U>[] m_ArrayOfDico;

		public TDicoMultiThread(int nbSplit)
		{
			m_ArrayOfDico = new TDictionary<T, U>[nbSplit];
			for (int n = 0; n < nbSplit; n++)
			{
				m_ArrayOfDico[n] = new TDictionary<T, U>();
			}
		}

		public System.Collections.Generic.IEnumerable<T> Keys
		{
			get
			{
				// The stripe's lock stays held while the caller handles each yielded key, so
				// writers to that stripe wait until enumeration moves on.
				for (int n = 0; n < m_ArrayOfDico.Length; ++n)
				{
					lock (m_ArrayOfDico[n])
					{
						foreach (T t in m_ArrayOfDico[n].Keys)
						{
							yield return t;
						}
					}
				}
			}
		}

		public U this[T t]
		{
			get
			{
				TDictionary<T, U> dico = GetDico(t);
				U u;
				lock (dico)
				{
					u = dico[t];
				}
				return u;
			}
			set
			{
				TDictionary<T, U> dico = GetDico(t);
				lock (dico)
				{
					dico[t] = value;
				}
			}
		}
		public bool ContainsKey(T t)
		{
			TDictionary<T, U> dico = GetDico(t);
			bool b;
			lock (dico)
			{
				b = dico.ContainsKey(t);
			}
			return b;
		}

		public bool TryGetValue(T t, out U u)
		{
			TDictionary<T, U> dico = GetDico(t);
			bool b;
			lock (dico)
			{
				b = dico.TryGetValue(t, out u);
			}
			return b;
		}

		public void Clear()
		{
			for (int n = 0; n < m_ArrayOfDico.Length; ++n)
			{
				lock (m_ArrayOfDico[n])
				{
					m_ArrayOfDico[n].Clear();
				}
			}
		}

		private TDictionary<T, U> GetDico(T t)
		{
			// With hash -7 and four stripes, -7 % 4 is -3, which is flipped to stripe 3. With zero
			// stripes the modulo throws.
			int n = t.GetHashCode() % m_ArrayOfDico.Length;
			if (n < 0)
				n = -n;
			return m_ArrayOfDico[n];
		}
	}
}
