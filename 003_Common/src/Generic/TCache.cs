/*
 * Memoizes values computed from an input, keyed by a key that is also computed from that input,
 * and gives each entry its own UTC expiry. Get derives the key and checks the entry under a lock
 * on the dictionary. On a miss or an expired entry, it calls the value function outside the lock
 * and then stores the result. Pack drops expired entries. TCacheSimple and its locked twin keep a
 * bounded stack of reusable objects: they hand back the most recently returned one, or create a
 * new one when the stack is empty.
 */
namespace Common.Generic
{
	using System;
	using System.Collections.Generic;

	internal class TCacheElement<V> where V: TSuper
	{
		internal readonly V Value;

		// Stocke a partir de quand on ne peut plus lire l'element
		// on le recalcule
		internal DateTime ExpirationDate;

		internal TCacheElement(V v, double nbSecondsBeforeExpiration)
		{
			this.Value = v;
			// The expiry is fixed at construction from the caller's lifetime, so a 30 second
			// lifetime stored at time t expires at t+30 s UTC.
			this.ExpirationDate = DateTime.UtcNow.AddSeconds(nbSecondsBeforeExpiration);
		}
	}

	// cache simple thread safe
	// I entree pour calcule la cle et la valeur si pas trouve
	// K cle d'entree dans le cache
	// V value stockee dans le cache
	public class TCache<I, K, V> where V: TSuper
	{
		private TDictionary<K, TCacheElement<V>> m_Dico;
		private Func<I, K> m_FuncInputToKey;
		private Func<I, V> m_FuncInputToValue;

		public TCache(Func<I, K> funcInputToKey, Func<I, V> funcInputToValue)
		{
			m_Dico = new TDictionary<K, TCacheElement<V>>();
			m_FuncInputToKey = funcInputToKey;
			m_FuncInputToValue = funcInputToValue;
		}

		public V Get(I input, double nbSecondsBeforeExpiration, out bool isInCache)
		{
			K k = m_FuncInputToKey(input);
			TCacheElement<V> e;
			bool outDate;
			lock (m_Dico)
			{
				// A missing key leaves e null and counts as out of date, as does an entry whose
				// expiry has passed.
				outDate = m_Dico.TryGetValue(k, out e) == false || e.ExpirationDate < DateTime.UtcNow;
				if (outDate && e != null && e.ExpirationDate.AddSeconds(60) > DateTime.UtcNow)
				{
					e.ExpirationDate = DateTime.UtcNow.AddSeconds(-5);
				}
			}

			isInCache = true;
			// valeur pas presente ou plus valide
			if (outDate)
			{
				isInCache = false;
				// The value function runs outside the lock, so two callers missing the same key
				// may both compute it; the later write is the one that stays in the dictionary.
				V v = m_FuncInputToValue(input);
				// Each call picks its own lifetime, and the new entry replaces any older one under
				// the same key.
				e = new TCacheElement<V>(v, nbSecondsBeforeExpiration);
				lock (m_Dico)
				{
					m_Dico[k] = e;
				}
			}
			return e.Value;
		}

		public void Clear()
		{
			lock (m_Dico)
			{
				m_Dico.Clear();
			}
		}

		public int Count
		{
			get
			{
				int a;
				lock (m_Dico)
				{
					a = m_Dico.Count;
				}
				return a;
			}
		}

		public void Pack()
		{
			// Supprimer les elements hors date
			lock (m_Dico)
			{
				TList<K> toDel = null;
				// Expired keys are gathered first and removed afterwards, because removing from a
				// dictionary while enumerating its keys would throw.
				foreach (var k in m_Dico.Keys)
				{
					if (m_Dico[k].ExpirationDate < DateTime.UtcNow)
					{
						if (toDel == null)
							toDel = new TList<K>();
						toDel.Add(k);
					}
				}
				if (toDel != null)
				{
					foreach (K k in toDel)
					{
						m_Dico.Remove(k);
					}
				}
			}
		}
	}

	public class TCacheSimple<T>: TSuper where T: class
	{
		private int m_Capacity;
		private List<T> m_Cache;
		private Func<T> m_CreateFunc;

		public TCacheSimple(int capacity, Func<T> createFunc)
		{
			m_Capacity = capacity;
			m_Cache = new List<T>();
			m_CreateFunc = createFunc;
		}

		public T GetFromCacheOrCreate()
		{
			if (m_Cache.Count > 0)
			{
				// Objects are reused last in, first out.
				T t = m_Cache[m_Cache.Count - 1];
				m_Cache.RemoveAt(m_Cache.Count - 1);
				return t;
			}

			return m_CreateFunc();
		}

		public void AddToCache(T t)
		{
			// Once capacity items are held, any further returned objects are simply dropped.
			if (m_Cache.Count < m_Capacity)
			{
				m_Cache.Add(t);
			}
		}
	}

	public class TCacheSimpleThreadSafe<T>: TSuper where T: class
	{
		private int m_Capacity;
		private List<T> m_Cache;
		private Func<T> m_CreateFunc;

		public TCacheSimpleThreadSafe(int capacity, Func<T> createFunc)
		{
			m_Capacity = capacity;
			m_Cache = new List<T>();
			m_CreateFunc = createFunc;
		}

		public T GetFromCacheOrCreate()
		{
			lock (m_Cache)
			{
				if (m_Cache.Count > 0)
				{
					T t = m_Cache[m_Cache.Count - 1];
					m_Cache.RemoveAt(m_Cache.Count - 1);
					return t;
				}
			}
			// Creation happens after the lock is released.
			return m_CreateFunc.Invoke();
		}

		public void AddToCache(T t)
		{
			lock (m_Cache)
			{
				if (m_Cache.Count < m_Capacity)
				{
					m_Cache.Add(t);
				}
			}
		}
	}
}
