using System;
using System.Collections;
using System.Collections.Generic;
using Common.Base;

namespace Common.Generic
{
  /// <summary>
  /// This is a list that must be a structure (value, not a reference).
  /// Indeed 99% of childrens list of NodeForOld is empty. The overhead to use standard List is too high.
  /// 2 words are used in mono mode to store list when size < 10. Otherwise, an empty list is used as reference.
  /// This list is code generated and wrote in <seealso cref="Compile-TListStruct10.htm"/> .
  /// </summary>
  /// <typeparam name="T">The list containing this type</typeparam>
  public struct TListStruct10<T>
  {
    /// <summary>
    /// Number of items that is stored in the struct. 
    /// If count == 7, all items are stored in the struct.
    /// If count == 12, fist 10 items are stored in the struct, and 2 items are stored in external TList{T}.
    /// </summary>
    public const int MAX_COUNT = 10;
    /// <summary>
    /// This store the size, in order to know if it is internal or external storage.
    /// </summary>
    private int       m_Count;
    /// <summary>
    /// Internal storage for items, initially all T are <c>null</c>.
    /// If count eq 3, [0],[1],[2] of theses <c>T</c> are not <c>null</c>: this is the internal storage.
    /// </summary>
#region soa-pattern
    private T         m_0;
    private T         m_1;
    private T         m_2;
    private T         m_3;
    private T         m_4;
    private T         m_5;
    private T         m_6;
    private T         m_7;
    private T         m_8;
    private T         m_9;
    /// <summary>
    /// Allocated only once more than MAX_COUNT items exist, and holds items from index MAX_COUNT
    /// on.
    /// </summary>
    private TList<T> m_List;
#endregion
    /// <summary>
    /// <code>
    /// <see langword="int"/> nb = m_Stack.<see cref="this.Count"/>;
    /// </code>
    /// </summary>
    public int Count
    {
      get
      {
        return m_Count;
      }
    }
    /// <summary>
    /// Get or set the item at given position.
    /// </summary>
    /// <param name="index">Item at this position is returned (or this position is set with value).</param>
    /// <returns>The item at specified position, or <code langword="null"/>.</returns>
    public T this[int index]
    {
      get
      {
        if (index >= MAX_COUNT)
        {
          // Indexes of MAX_COUNT or more are read from the overflow list; no check is made against
          // m_Count.
          return m_List[index - MAX_COUNT];
        }
        else
        {
          switch(index)
          {
            case 0: return m_0;
            case 1: return m_1;
            case 2: return m_2;
            case 3: return m_3;
            case 4: return m_4;
            case 5: return m_5;
            case 6: return m_6;
            case 7: return m_7;
            case 8: return m_8;
            case 9: return m_9;
            // A negative index falls through here and yields default(T).
            default: return default(T);
          }
        }
      }
      set
      {
        if (index >= MAX_COUNT)
        {
          this.m_List[index - MAX_COUNT] = value;
        }
        else
        {
          switch(index)
          {
            case 0: m_0 = value; break;
            case 1: m_1 = value; break;
            case 2: m_2 = value; break;
            case 3: m_3 = value; break;
            case 4: m_4 = value; break;
            case 5: m_5 = value; break;
            case 6: m_6 = value; break;
            case 7: m_7 = value; break;
            case 8: m_8 = value; break;
            case 9: m_9 = value; break;
          }
        }
      }
    }
    /// <summary>
    /// <code>
    /// m_Stack.<see cref="this.Add(T)"/>(<see langword="new"/> <c>T</c>());
    /// </code>
    /// </summary>
    /// <param name="t"></param>
    public void Add(T t)
    {
      if (m_Count < MAX_COUNT)
      {
        switch (m_Count)
        {
          case 0: m_0 = t; break;
          case 1: m_1 = t; break;
          case 2: m_2 = t; break;
          case 3: m_3 = t; break;
          case 4: m_4 = t; break;
          case 5: m_5 = t; break;
          case 6: m_6 = t; break;
          case 7: m_7 = t; break;
          case 8: m_8 = t; break;
          case 9: m_9 = t; break;
        }
      }
      else if  (m_Count == MAX_COUNT)
      {
        // Create first item of list
        this.m_List = new TList<T>();
        this.m_List.Add(t);
      }
      else
      {
        this.m_List.Add(t);
      }
      m_Count++;
    }
    /// <summary>
    /// <code>
    /// <see langword="return"/> m_Stack.<see cref="this.Contains(T)"/>(tGivenObject);
    /// </code>
    /// </summary>
    /// <param name="t"></param>
    /// <returns></returns>
    public bool Contains (T t)
    {
      for (int i = 0; i < this.Count; i++)
      {
        T item = this[i];
        if (item != null)
        {
          if (item.Equals(t))
          {
            return true;
          }
        }
        else
        {
          if (t == null)
          {
            return true;
          }
        }
      }
      return false;
    }
    /// <summary>
    /// <code>
    /// <see cref="TListStruct10Enumerator{T}"/> itObj<see langword="="/>m_Stack.<see cref="this.GetEnumerator()"/>();
    /// </code>
    /// </summary>
    /// <returns></returns>
    public IEnumerator<T> GetEnumerator()
    {
      // The enumerator copies the struct, so items added to the inline slots afterwards are not
      // seen. It is also a heap allocation on every foreach.
      return new TListStruct10Enumerator<T> (this);
    }
    /// <summary>
    /// <code>
    /// <see cref="this.RemoveAt(int)"/>(0);
    /// </code>
    /// </summary>
    public void RemoveAt(int indice)
    {
      for (int i = indice; i < this.Count-1; i++)
      {
        // Shifting goes through the indexer, so elements cross from the overflow list into m_9
        // when needed.
        this[i] = this[i+1];
      }
      // The slot at the old end position is cleared before the count drops, and still exists at
      // this point.
      this[this.Count-1] = default(T);
      this.m_Count -- ;
      // Back to exactly MAX_COUNT: the one overflow item has moved into m_9, so the list is
      // dropped.
      if (m_Count == MAX_COUNT)
      {
        this.m_List = null;
      }
      else if (m_Count > MAX_COUNT)
      {
        // After the shift, the last overflow entry is a stale duplicate, so it is trimmed off.
        this.m_List.RemoveAt(m_List.Count - 1);
      }
    }
    //==========
    internal void RemoveRange(int startIndex, int count)
    {
      if (count > 0)
      {
        // Elements after the range move left by count; the tail is then trimmed or cleared below.
        for (int i = startIndex; i < this.Count - count; i++)
        {
          this[i] = this[i + count];
        }
        this.m_Count -= count;
        if (m_Count <= MAX_COUNT)
        {
          this.m_List = null;
          if (m_Count <= 0) m_0 = default(T);
          if (m_Count <= 1) m_1 = default(T);
          if (m_Count <= 2) m_2 = default(T);
          if (m_Count <= 3) m_3 = default(T);
          if (m_Count <= 4) m_4 = default(T);
          if (m_Count <= 5) m_5 = default(T);
          if (m_Count <= 6) m_6 = default(T);
          if (m_Count <= 7) m_7 = default(T);
          if (m_Count <= 8) m_8 = default(T);
          if (m_Count <= 9) m_9 = default(T);
        }
        else
        {
          this.m_List.RemoveRange(m_List.Count - count, count);
        }
      }
    }
    //==========
    internal void Insert(int index, T t)
    {
      // Add grows the list first, possibly creating the overflow list, so that the shift can write
      // into index Count-1.
      Add(default(T));
      for (int i = this.Count - 1; i > index; i--)
      {
        this[i] = this[i-1];
      }
      this[index] = t;
    }
    //==========
    /// <summary>
    /// <code>
    /// m_Stack.<see cref="this.Remove(T)"/>(tItem);
    /// </code>
    /// </summary>
    public void Remove (T t)
    {
      for (int i = 0; i < this.Count; i++)
      {
        T item = this[i];
        if (item != null)
        {
          if (item.Equals(t))
          {
            this.RemoveAt(i);
            return;
          }
        }
        else
        {
          if (t == null)
          {
            this.RemoveAt(i);
            return;
          }
        }
      }
    }
    //==========
    public int IndexOf(T t)
    {
      int i = 0;
      foreach (T item in this)
      {
        if (t != null)
        {
          if (t.Equals(item))
          {
            return i;
          }
        }
        else
        {
          if (item == null)
          {
            return i;
          }
        }
        i++;
      }
      return -1;
    }
    //==========
    internal void Sort(IComparer<T> comparer)
    {
      TList<T> tTList = new TList<T>(this.Count);
      foreach (T t in this)
      {
        tTList.Add(t);
      }
      // Sorting is done in a temporary TList, then the items are reloaded through Clear and
      // AddRange.
      tTList.Sort(comparer);
      this.Clear();
      this.AddRange(tTList);
    }
    //==========
    internal void Clear()
    {
      if (m_List != null)
      {
        // The TList is still referenced by m_List
        this.m_List.Clear();  // Disposable, also remember allocation in statistics
        this.m_List = null;
      }
      if (this.m_Count > 0)
      {
        this.m_Count = 0;
        this.m_0 = default(T);
        this.m_1 = default(T);
        this.m_2 = default(T);
        this.m_3 = default(T);
        this.m_4 = default(T);
        this.m_5 = default(T);
        this.m_6 = default(T);
        this.m_7 = default(T);
        this.m_8 = default(T);
        this.m_9 = default(T);
      }
    }
    //==========
    internal void AddRange(TList<T> list)
    {
      foreach (T t in list)
      {
        Add(t);
      }
    }
  }
  
  /// <summary>
  /// Produced automatically
  /// </summary>
  /// <typeparam name="T"></typeparam>
  public class TListStruct10Enumerator<T> : TSuper , IEnumerator<T>
  {
    private TListStruct10<T> m_ListStruct;
    private int              m_Indice;
    //==========
    public TListStruct10Enumerator(TListStruct10<T> listStruct)
    {
      // Works on a copy of the struct, taken at construction.
      m_ListStruct = listStruct;
      m_Indice = -1;
    }

    public T Current
    {
      get { return m_ListStruct[m_Indice]; }
    }

    public void Dispose()
    {
    }

    object IEnumerator.Current
    {
      get { return m_ListStruct[m_Indice]; }
    }

    public bool MoveNext()
    {
      m_Indice++;
      return this.m_Indice < this.m_ListStruct.Count;
    }

    public void Reset()
    {
      m_Indice = -1;
    }

    bool IEnumerator.MoveNext()
    {
      m_Indice++;
      return this.m_Indice < this.m_ListStruct.Count;
    }

    void IEnumerator.Reset()
    {
      m_Indice = -1;
    }
  }
}
