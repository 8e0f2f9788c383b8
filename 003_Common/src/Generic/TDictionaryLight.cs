/*
 * Maps keys to values by a linear scan over a TListStruct10 of key/value pairs. The first ten
 * pairs are stored inline with no separate allocation, and each lookup, insert or remove costs
 * time proportional to the number of keys. The indexer setter both replaces and inserts, and a
 * missing key reads as default(U) rather than failing. Keys and Values build a new TList on each
 * call.
 */
using Common.Base;
using Common.RealTime;

namespace Common.Generic
{
  /// <summary>
  /// As TDictionary, but has really low overhead, works only with small number of unique keys.
  /// </summary>
  public class TDictionaryLight<T, U> : TSuper
  {
    /// <summary>
    /// Pairs stay in insertion order; Remove shifts later pairs down, so that order survives
    /// removal.
    /// </summary>
    private TListStruct10<TPairStruct<T, U>> m_List;  // internal use this structure
    public TDictionaryLight()
    {
    }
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
        // For a missing key a reference U gives null and an int gives 0, so a stored default looks
        // the same as an absent key; use TryGetValue or ContainsKey to tell them apart.
        return default(U);
      }

      set
      {
        for (int i = 0; i < m_List.Count; i++)
        {
          if (m_List[i].First.Equals(key))
          {
            // The whole pair is replaced at the same index, so the key keeps its position.
            m_List[i] = new TPairStruct<T, U>(key, value);
            return;
          }
        }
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
      // Appends to the given list without clearing it, in insertion order.
      for (int i = 0; i < m_List.Count; i++)
      {
        list.Add(m_List[i].Second);
      }
    }
    //==========
    public System.Collections.Generic.IEnumerable<T> Keys
    {
      get
      {
        TList<T> list = new TList<T>(m_List.Count);
        for (int i = 0; i < m_List.Count; i++)
        {
          list.Add (m_List[i].First);
        }
        return list;
      }
    }
    //==========
    public System.Collections.Generic.IEnumerable<U> Values
    {
      get
      {
        var tValuesObj = new TList<U>(m_List.Count);
        this.FillValueList(tValuesObj);
        return tValuesObj;
      }
    }
  }
}
