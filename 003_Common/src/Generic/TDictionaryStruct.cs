/*
 * Same linear-scan key/value store as TDictionaryLight, but as a struct whose keys must be value
 * types, so an empty instance needs no heap allocation of its own. Because it is a struct,
 * mutating calls only change the variable or field they are made on. A copy made by assignment is
 * changed separately, and so is the defensive copy used for a readonly field.
 */
using Common.Base;
using Common.RealTime;

namespace Common.Generic
{
  /// <summary>
  /// As TDictionary, but works also key that are value types.
  /// </summary>
  public struct TDictionaryStruct<T, U>  where T: struct
  {
    private TListStruct10<TPairStruct<T, U>> m_List;  // internal use this structure
    //==========
    public void Clear()
    {
      m_List.Clear();
    }
    //==========
    public int Count
    {
      get
      {
        return m_List.Count;
      }
    }
    //==========
    public U this[T key]
    {
      get
      {
        for (int i = 0; i < m_List.Count; i++)
        {
          TPairStruct<T, U> pair = m_List[i];
          if (pair.First.Equals(key))
          {
            return m_List[i].Second;
          }
        }
        // An absent key reads as default(U), for example 0 for an int value, which looks the same
        // as a stored zero.
        return default(U);
      }

      set
      {
        for (int i = 0; i < m_List.Count; i++)
        {
          if (m_List[i].First.Equals(key))
          {
            m_List[i] = new TPairStruct<T, U>(key, value);
            return;
          }
        }
        // No matching key, so the pair is appended; the eleventh and later pairs go into the heap
        // TList inside TListStruct10.
        m_List.Add(new TPairStruct<T, U>(key, value));
      }
    }
    //==========
    public bool ContainsKey(T key)
    {
      for (int i = 0; i < m_List.Count; i++)
      {
        if (m_List[i].First.Equals(key))
        {
          return true;
        }
      }
      return false;
    }
    //==========
    public void Remove(T key)
    {
      for (int i = 0; i < m_List.Count; i++)
      {
        if (m_List[i].First.Equals(key))
        {
          m_List.RemoveAt(i);
          return;
        }
      }
    }
    //==========
    public bool TryGetValue(T key, out U value)
    {
      for (int i = 0; i < m_List.Count; i++)
      {
        TPairStruct<T, U> pair = m_List[i];
        if (pair.First.Equals(key))
        {
          value = m_List[i].Second;
          return true;
        }
      }
      value = default(U);
      return false;
    }
    //==========
    public void FillValueList(TList<U> list)
    {
      for (int i = 0; i < m_List.Count; i++)
      {
        list.Add(m_List[i].Second);
      }
    }
  }
}
