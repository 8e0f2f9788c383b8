/*
 * Uses the same two-tier layout with uint keys: up to capacity pairs are scanned linearly in a
 * list, and any further keys go to a dictionary allocated on first overflow. Count adds both
 * tiers, and Clear empties both but keeps the dictionary instance.
 */
namespace Common.Generic
{
	using Common.Helper;

	public class TDictionaryFastU<U>: TSuper
	{
		private TList<TPairStruct<uint, U>> m_List;
		private int m_Capacity;
		private TDictionary<uint, U> m_Dico;

		public TDictionaryFastU(int capacity)
		{
			m_Capacity = capacity;
			m_List = new TList<TPairStruct<uint, U>>(m_Capacity);
		}

		public void Clear()
		{
			this.m_List.Clear();
			if (m_Dico != null)
			{
				m_Dico.Clear();
			}
		}

		public int Count
		{
			get
			{
				int n = m_List.Count;
				if (m_Dico != null)
				{
					n += m_Dico.Count;
				}
				return n;
			}
		}
		public U this[uint key]
		{
			get
			{
				// On cherche tres rapidement la valeur
				for (int i = 0; i < m_List.Count; i++)
				{
					TPairStruct<uint, U> pair = m_List[i];
					if (pair.First == key)
					{
						return m_List[i].Second;
					}
				}

				// sinon on renvoit le dico
				if (m_Dico != null)
				{
					// A missing key throws only after the dictionary exists; before that, the
					// getter returns default(U).
					return m_Dico[key];
				}
				return default(U);
			}
			set
			{
				// On modifie tres rapidement la valeur si elle est deja dans le dico
				for (int i = 0; i < m_List.Count; i++)
				{
					TPairStruct<uint, U> pair = m_List[i];
					if (pair.First == key)
					{
						m_List[i] = new TPairStruct<uint, U>(key, value);
						return;
					}
				}

				// Checking the dictionary before appending stops a key that overflowed earlier
				// from also being added to the list.
				if (m_Dico != null && m_Dico.ContainsKey(key))
				{
					m_Dico[key] = value;
					return;
				}

				// Capacity counts list entries only, so after removals from the list, new keys go
				// back there even if older keys remain in the dictionary.
				if (m_List.Count < m_Capacity)
				{
					m_List.Add(new TPairStruct<uint, U>(key, value));
					return;
				}

				if (m_Dico == null)
				{
					m_Dico = new TDictionary<uint, U>();
				}

				m_Dico[key] = value;
			}
		}

		public bool ContainsKey(uint key)
		{
			for (int i = 0; i < m_List.Count; i++)
			{
				TPairStruct<uint, U> pair = m_List[i];
				if (pair.First == key)
				{
					return true;
				}
			}

			if (m_Dico != null)
				return m_Dico.ContainsKey(key);

			return false;
		}
		public void Remove(uint key)
		{
			for (int i = 0; i < m_List.Count; i++)
			{
				TPairStruct<uint, U> pair = m_List[i];
				if (pair.First == key)
				{
					// Removing from the list shifts later entries down, which keeps their order
					// for FillValueList.
					m_List.RemoveAt(i);
					return;
				}
			}
			if (m_Dico != null)
			{
				m_Dico.Remove(key);
			}
		}

		public bool TryGetValue(uint key, out U value)
		{
			for (int i = 0; i < m_List.Count; i++)
			{
				TPairStruct<uint, U> pair = m_List[i];
				if (pair.First == key)
				{
					value = m_List[i].Second;
					return true;
				}
			}

			// Only reached when the key is not in the list.
			if (m_Dico != null)
				return m_Dico.TryGetValue(key, out value);

			value = default(U);
			return false;
		}
		public void FillValueList(TList<U> list)
		{
			for (int i = 0; i < m_List.Count; i++)
			{
				list.Add(m_List[i].Second);
			}

			if (m_Dico != null)
			{
				list.AddRange(m_Dico.Values);
			}
		}
	}
}
