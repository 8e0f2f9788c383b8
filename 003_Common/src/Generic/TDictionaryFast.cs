/*
 * Maps int keys to values by scanning a small list first and spilling into a dictionary that is
 * created only when the list is full. Every lookup, update and removal checks the list before the
 * dictionary, and the setter stores each key in exactly one of the two.
 */
namespace Common.Generic
{
	public class TDictionaryFast<U>: TSuper
	{
		private TList<TPairStruct<int, U>> m_List;
		private int m_Capacity;
		private TDictionary<int, U> m_Dico;

		public TDictionaryFast(int capacity)
		{
			m_Capacity = capacity;
			m_List = new TList<TPairStruct<int, U>>(m_Capacity);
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
		public U this[int key]
		{
			get
			{
				// On cherche tres rapidement la valeur
				for (int i = 0; i < m_List.Count; i++)
				{
					TPairStruct<int, U> pair = m_List[i];
					if (pair.First == key)
					{
						return m_List[i].Second;
					}
				}

				// sinon on renvoit le dico
				if (m_Dico != null)
				{
					// Once the dictionary exists, a key absent from both raises its missing-key
					// exception; before it is created, the getter returns default(U).
					return m_Dico[key];
				}
				return default(U);
			}
			set
			{
				// On modifie tres rapidement la valeur si elle est deja dans le dico
				for (int i = 0; i < m_List.Count; i++)
				{
					TPairStruct<int, U> pair = m_List[i];
					if (pair.First == key)
					{
						m_List[i] = new TPairStruct<int, U>(key, value);
						return;
					}
				}

				// An existing key is updated where it lives, so it never moves between the list
				// and the dictionary.
				if (m_Dico != null && m_Dico.ContainsKey(key))
				{
					m_Dico[key] = value;
					return;
				}

				// New keys fill the list up to capacity. With capacity 2, setting keys 1, 2 and 3
				// puts 3 in the dictionary; removing 1 then frees a list slot, so a later key 4
				// goes to the list while 3 stays in the dictionary.
				if (m_List.Count < m_Capacity)
				{
					m_List.Add(new TPairStruct<int, U>(key, value));
					return;
				}

				if (m_Dico == null)
				{
					m_Dico = new TDictionary<int, U>();
				}

				m_Dico[key] = value;
			}
		}

		public bool ContainsKey(int key)
		{
			for (int i = 0; i < m_List.Count; i++)
			{
				TPairStruct<int, U> pair = m_List[i];
				if (pair.First == key)
				{
					return true;
				}
			}

			if (m_Dico != null)
				return m_Dico.ContainsKey(key);

			return false;
		}
		public void Remove(int key)
		{
			for (int i = 0; i < m_List.Count; i++)
			{
				TPairStruct<int, U> pair = m_List[i];
				if (pair.First == key)
				{
					m_List.RemoveAt(i);
					return;
				}
			}
			if (m_Dico != null)
			{
				m_Dico.Remove(key);
			}
		}

		public bool TryGetValue(int key, out U value)
		{
			for (int i = 0; i < m_List.Count; i++)
			{
				TPairStruct<int, U> pair = m_List[i];
				if (pair.First == key)
				{
					value = m_List[i].Second;
					return true;
				}
			}

			if (m_Dico != null)
				return m_Dico.TryGetValue(key, out value);

			value = default(U);
			return false;
		}

		/// <summary>
		/// Values from the list come first, in list order, followed by the dictionary's values.
		/// </summary>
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
