/*
 * Collection helpers built on the framework generic containers and on TList<T>. TListStruct20<T>
 * keeps its first twenty items in fixed fields and creates a TList<T> only for the twenty-first
 * item onward. Its indexer sends low indices to the fields and higher ones to that list, and its
 * enumerator reads a copy of the struct through the indexer. TStack, TQueue, TDictionary and TSet
 * subclass the framework collections so that construction is reported to TSuper counters; TQueue,
 * TDictionary and TSet also report adds and removals. TSortedSet<T> is a priority queue kept as an
 * unordered list of element-score nodes, which is scanned in full to find the lowest or highest
 * score.
 */
using System;
using System.Collections.Generic;
using System.Collections;


namespace Common.Generic
{
  /// <summary>
  /// Mutable reference-type pair: First is an auto-property and Second is backed by m_U, and both
  /// can be set after construction.
  /// </summary>
  public class TPair<T,U>: TSuper
  {
    public T      First  { get; set; }
    private U     m_U;
    public U      Second { get { return m_U;  } set { m_U = value; } }
    public         TPair()          { }
    public         TPair (T t,U u)  { First = t; m_U = u; }
  }
  
  //
  // Plusieurs régles
  //     - Aucun champ public (seulement des accesseurs)
  //     - Trés économe en alloc mémoire
  //     - Ne pas croiser l'Indexeur. Plusieurs TListStruct20
  //
  public struct TListStruct20<T>
  {
    /// <summary>
    /// Number of items held in the inline fields m_0 to m_19. An item at index MAX_COUNT or above
    /// lives in m_List at index minus MAX_COUNT, so index 23 is m_List[3].
    /// </summary>
    public const int       MAX_COUNT = 20;
    /// <summary>
    /// Total count across the inline fields and m_List. Add uses it to choose which field or the
    /// list receives the next item.
    /// </summary>
    private int            m_Count;
    public int             Count     { get { return m_Count; } }
    private T              m_0;
    private T              m_1;
    private T              m_2;
    private T              m_3;
    private T              m_4;
    private T              m_5;
    private T              m_6;
    private T              m_7;
    private T              m_8;
    private T              m_9;
    private T              m_10;
    private T              m_11;
    private T              m_12;
    private T              m_13;
    private T              m_14;
    private T              m_15;
    private T              m_16;
    private T              m_17;
    private T              m_18;
    private T              m_19;
    /// <summary>
    /// Null until the twenty-first Add, and set back to null whenever the count falls to MAX_COUNT
    /// or below. Because this is a struct, copies made while the list exists share the same list
    /// object, while each copy keeps its own inline fields and count.
    /// </summary>
    private TList<T>       m_List;
    
    public T this[int index] 
    {
      get 
      {
        // Indices of MAX_COUNT or more go straight to the overflow list, which exists only while
        // Count is above 20.
        if (index >= MAX_COUNT) return m_List[index-MAX_COUNT];
        switch (index)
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
          case 10:return m_10;
          case 11:return m_11;
          case 12:return m_12;
          case 13:return m_13;
          case 14:return m_14;
          case 15:return m_15;
          case 16:return m_16;
          case 17:return m_17;
          case 18:return m_18;
          case 19:return m_19;
        }
        // Reached only for a negative index, which yields default(T). Indices 0 to 19 at or past
        // Count return the field's current value, which is default(T) after Clear or a removal.
        return default(T);
      }
      set
      {
        // Setting follows the same routing: 20 and up writes m_List, 0 to 19 writes the field, and
        // a negative index is ignored.
        if (index >= MAX_COUNT) { m_List[index-MAX_COUNT] = value; return; }
        switch (index)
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
          case 10:m_10 = value; break;
          case 11:m_11 = value; break;
          case 12:m_12 = value; break;
          case 13:m_13 = value; break;
          case 14:m_14 = value; break;
          case 15:m_15 = value; break;
          case 16:m_16 = value; break;
          case 17:m_17 = value; break;
          case 18:m_18 = value; break;
          case 19:m_19 = value; break;
        }
      }
    }
    
    public void Add(T t)
    {
      // The first twenty items fill m_0 to m_19 in order, using the current count as the slot
      // number.
      if (m_Count < MAX_COUNT)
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
          case 10:m_10 = t; break;
          case 11:m_11 = t; break;
          case 12:m_12 = t; break;
          case 13:m_13 = t; break;
          case 14:m_14 = t; break;
          case 15:m_15 = t; break;
          case 16:m_16 = t; break;
          case 17:m_17 = t; break;
          case 18:m_18 = t; break;
          case 19:m_19 = t; break;
        }
      else
      {
        // The list is created exactly when the twenty-first item arrives (count equal to
        // MAX_COUNT), so m_List is non-null for every count above 20.
        if (m_Count == MAX_COUNT) m_List = new TList<T>();
        m_List.Add(t);
      }
      m_Count++;
    }
    public bool Contains(T t)
    { for (int i=0; i<Count; i++)
      {
        T value = this[i];
        // Null-aware equality: a null slot matches only a null argument, and otherwise the stored
        // value's Equals decides. The scan stops at Count, so cleared slots past the end never
        // match.
        if (value == null) { if (t == null) return true; }
        else               { if (value.Equals(t)) return true; }
      }
      return false;
    }
    public IEnumerator<T> GetEnumerator()
    { return new TListStruct20Enumerator<T>(this); }
    /// <summary>
    /// Shifts every later item down one place through the indexer and then blanks the old last
    /// position, so it works across the boundary between fields and list. With Count 21, removing
    /// index 5 moves m_List[0] into m_19 and blanks m_List[0]; the count then drops to 20 and the
    /// list is discarded. With Count 22, the list instead loses its last entry.
    /// </summary>
    public void RemoveAt(int indice)
    { for (int i=indice; i<Count-1; i++) this[i] = this[i+1]; 
      this[Count-1] = default(T);
      m_Count--;
      if (m_Count == MAX_COUNT) m_List = null;
      else if (m_Count > MAX_COUNT) m_List.RemoveAt(m_List.Count-1);
    }
		
		/// <summary>
		/// Copies the tail down by count places, then trims storage. If the new count is 20 or
		/// less, the list is dropped and every field from the new count up is reset to default(T);
		/// otherwise the last count entries of m_List are cut. Example: Count 25 with
		/// RemoveRange(3,10) copies items 13 to 24 into 3 to 14, leaves Count 15, drops the list
		/// and clears m_15 to m_19. A count of zero or less changes nothing.
		/// </summary>
		internal void RemoveRange(int startIndex,int count)
		{ if (count>0)
			{ for (int i=startIndex;i<Count-count;i++) this[i] = this[i+count];
	      m_Count-=count;
	      if (m_Count<=MAX_COUNT)
		      { m_List = null;
		        if (m_Count<=0) m_0 = default(T); 
		        if (m_Count<=1) m_1 = default(T);
		        if (m_Count<=2) m_2 = default(T);
		        if (m_Count<=3) m_3 = default(T);
		        if (m_Count<=4) m_4 = default(T);
		        if (m_Count<=5) m_5 = default(T);
		        if (m_Count<=6) m_6 = default(T);
		        if (m_Count<=7) m_7 = default(T);
		        if (m_Count<=8) m_8 = default(T);
		        if (m_Count<=9) m_9 = default(T);
		        if (m_Count<=10) m_10 = default(T);
		        if (m_Count<=11) m_11 = default(T);
		        if (m_Count<=12) m_12 = default(T);
		        if (m_Count<=13) m_13 = default(T);
		        if (m_Count<=14) m_14 = default(T);
		        if (m_Count<=15) m_15 = default(T);
		        if (m_Count<=16) m_16 = default(T);
		        if (m_Count<=17) m_17 = default(T);
		        if (m_Count<=18) m_18 = default(T);
		        if (m_Count<=19) m_19 = default(T);
		      }
		    else m_List.RemoveRange(m_List.Count-count,count);
		  }
		}
		
		/// <summary>
		/// Grows by one with a placeholder through Add, so any list creation happens there. It then
		/// shifts items from the end down to index+1 up one place and writes t at index: inserting
		/// at 2 in [a,b,c,d] gives [a,b,t,c,d].
		/// </summary>
		internal void Insert(int index,T t)
		{ Add(default(T));
			for (int i=Count-1; i>index; i--) this[i] = this[i-1];
			this[index] = t;
		}
    /// <summary>
    /// Removes only the first item equal to t, using the same null-aware test as Contains; nothing
    /// happens when no item matches.
    /// </summary>
    public void Remove(T t)
    { for (int i=0; i<Count; i++)
      {
        T value = this[i];
        if (value == null) { if (t == null) { RemoveAt(i); return; } }
        else               { if (value.Equals(t)) { RemoveAt(i); return; } }
      }
    }
    
    /// <summary>
    /// Walks the items through the enumerator, which holds a boxed copy of this struct, and returns
    /// the position of the first match or -1. Here Equals is called on the argument, and a null
    /// argument matches a null item.
    /// </summary>
    public int IndexOf(T t)
    { int i = 0;
      foreach(T tt in this)
      { if (t != null) { if (t.Equals(tt)) return i; }
        else if (tt == null) return i;
        i++;
      }
      return -1;
    }
    
    // Méthode à n'utiliser que lors de l'init, si on le veut trés sorted
    internal void Sort(IComparer<T> comparer)
    { TList<T> list = new TList<T>(Count);
      // Copies the items into a temporary list sized to Count, sorts that list with the comparer,
      // then clears and re-adds everything. When Count exceeds 20, a new overflow list is also
      // created during the re-add.
      foreach(T t in this) list.Add(t);
      list.Sort(comparer); // Attention à l'allocation (2x plus!)
      Clear();             // Risque plus lent que cela n'est censé l'être
      AddRange(list);
    }

    internal void Clear()
    {
      // The overflow list is emptied before it is released, which also empties it for any struct
      // copy still sharing it. The fields are reset only when something was stored.
      if (m_List != null) { m_List.Clear(); m_List = null; }
      if (m_Count > 0)
      { m_Count = 0;
        m_0  = default(T);
        m_1  = default(T);
        m_2  = default(T);
        m_3  = default(T);
        m_4  = default(T);
        m_5  = default(T);
        m_6  = default(T);
        m_7  = default(T);
        m_8  = default(T);
        m_9  = default(T);
        m_10 = default(T);
        m_11 = default(T);
        m_12 = default(T);
        m_13 = default(T);
        m_14 = default(T);
        m_15 = default(T);
        m_16 = default(T);
        m_17 = default(T);
        m_18 = default(T);
        m_19 = default(T);
      }
		}
		
    /// <summary>
    /// Appends in the list's enumeration order through Add, so the overflow list is created as soon
    /// as the count passes 20.
    /// </summary>
    internal void AddRange(TList<T> list)
    { foreach(T t in list) Add(t);
		}
  }
  
  /// <summary>
  /// Takes the TListStruct20&lt;T&gt; by value and keeps its own copy. Items added or removed in
  /// the original's fields afterwards are not seen, though both share any overflow list. The
  /// position starts at -1, and Current reads through the struct's indexer.
  /// </summary>
  public class TListStruct20Enumerator<T>: TSuper, IEnumerator<T>
  {
    private TListStruct20<T>   m_ListStruct;
    private int                m_Indice;
    public TListStruct20Enumerator (TListStruct20<T> listStruct) { m_ListStruct = listStruct; m_Indice = -1; }
    public T      Current { get { return m_ListStruct[m_Indice]; } }
    public void   Dispose()     {}
    object IEnumerator.Current { get { return m_ListStruct[m_Indice]; } }
    /// <summary>
    /// Advances first, then compares with the copy's Count, so it returns true Count times and
    /// false after that. Current is not checked: reading it before the first MoveNext asks for
    /// index -1, which the indexer answers with default(T).
    /// </summary>
    public bool   MoveNext()    { m_Indice++; return m_Indice < m_ListStruct.Count; }
    public void   Reset()       { m_Indice = -1; }
    bool          IEnumerator.MoveNext() { m_Indice++; return m_Indice < m_ListStruct.Count; }
    void          IEnumerator.Reset()    { m_Indice = -1; }
  }
  
  public class TStack<T>: Stack<T>
  {
    public TStack() { TSuper.AddAllocateCounter_IFN(GetType()); TSuper.IncHeapCounter(this); }
    /// <summary>
    /// Pushes in the collection's enumeration order, so the last enumerated item ends on top.
    /// Unlike TQueue, TStack reports no size changes.
    /// </summary>
    public void PushRange (ICollection<T> collection)
    { foreach(T t in collection) Push(t);
    }
  }
  
  public class TQueue<T>: Queue<T>
  {
    public TQueue() { TSuper.AddAllocateCounter_IFN(GetType()); TSuper.IncHeapCounter(this); }
    /// <summary>
    /// These members hide rather than override the Queue&lt;T&gt; ones, so the TSuper statistics
    /// call runs only when the caller's reference is typed as TQueue&lt;T&gt;. Each call passes the
    /// count after the change.
    /// </summary>
    public void   Clear()              { base.Clear(); TSuper.RemoveFromBigContainerStatistics_IFN(this,Count); }
    public void   Enqueue (T t)        { base.Enqueue(t); TSuper.AddToBigContainerStatistics_IFN(this,Count); }
    public T      Dequeue()            { T t=base.Dequeue(); TSuper.RemoveFromBigContainerStatistics_IFN(this,Count); return t; }
  }
  
  public class TDictionary<K,V> : Dictionary<K,V>
  {
    public TDictionary() { TSuper.AddAllocateCounter_IFN(GetType()); TSuper.IncHeapCounter(this); }
    /// <summary>
    /// As in TQueue&lt;T&gt;, these members hide the Dictionary&lt;K,V&gt; ones, and Clear, Remove
    /// and Add report the count after the change.
    /// </summary>
    public void           Clear()              { base.Clear(); TSuper.RemoveFromBigContainerStatistics_IFN(this,Count); }
    public bool           Remove(K key)        { bool b=base.Remove(key);  TSuper.RemoveFromBigContainerStatistics_IFN(this,Count); return b; }
    public void           Add(K key,V value)   { base.Add(key,value); TSuper.AddToBigContainerStatistics_IFN(this,Count); }
    /// <summary>
    /// The setter reports only when the key is new, and it reports before storing, so the count
    /// passed is the one before insertion. Replacing an existing key reports nothing.
    /// </summary>
    public new V          this[K key] { set { if (!ContainsKey(key)) TSuper.AddToBigContainerStatistics_IFN(this,Count); base[key]=value; } 
                                        get {return base[key];} }
  }

  public class TSet<T>: HashSet<T>
  {
    public TSet() { TSuper.AddAllocateCounter_IFN(GetType()); TSuper.IncHeapCounter(this); }
    /// <summary>
    /// Takes the first element the hash set enumerates, which follows the set's internal layout,
    /// and removes it through the reporting Remove. On an empty set the loop does nothing, and the
    /// method returns default(T) after a Remove that finds nothing.
    /// </summary>
    public T PopRandom()
    { T t = default(T);
      // Le mieux pour du raremt, inutile de faire mieux
      foreach(T t2 in this) { t = t2; break; }
      Remove(t);
      return t;
    }
    public void AddRange(ICollection<T> collection)
    { foreach(T t in collection) Add(t);
    }
    /// <summary>
    /// The list's capacity is set to Count up front, so it does not resize while filling.
    /// </summary>
    public TList<T> CopyToList()
    { TList<T> l = new TList<T>(Count);
      l.AddRange(this);
      return l;
    }
    public void   Clear()              { base.Clear(); TSuper.RemoveFromBigContainerStatistics_IFN(this,Count); }
    public bool   Remove(T key)        { bool b=base.Remove(key);  TSuper.RemoveFromBigContainerStatistics_IFN(this,Count);  return b; }
    /// <summary>
    /// Reports to the statistics even when the item was already present and the set did not change.
    /// </summary>
    public bool   Add(T key)           { bool b=base.Add(key); TSuper.AddToBigContainerStatistics_IFN(this,Count); return b; }
  }
  
  // Queue prioritaires.
  public class TSortedSet<T>: TSuper
  {
    /// <summary>
    /// Nodes stay in insertion order and are never sorted. The lowest and highest are found by a
    /// full scan, so each removal is linear in Count.
    /// </summary>
    private TList<TSortedSetNode<T>>  m_List;
    public TSortedSet()  { m_List = new TList<TSortedSetNode<T>>(); }
    public int          Count        { get { return m_List.Count; } }
    public bool         IsEmpty()    { return m_List.Count == 0; }
    public bool         Contains (T element) { return GetIndice(element) >= 0;  }  // sera lent, ok mais ...pour raré
    /// <summary>
    /// Appends without checking for duplicates, so the same element can be present twice with
    /// different scores. UnionWith is the path that skips elements already present.
    /// </summary>
    public void         Add      (T element,double score)
    { TSortedSetNode<T> a;
      a = new TSortedSetNode<T>();
      a.m_Element = element;
      a.m_Score = score;
      m_List.Add(a);
    }
    public void         SetScore (T element,double score)
    { int indice = GetIndice(element);
      // TSortedSetNode<T> is a class, so changing the score through this reference updates the
      // stored node in place. There is no not-found branch, so the element must already be
      // present.
      TSortedSetNode<T> a = m_List[indice];
      a.m_Score = score;
    }
    public void         Remove (T element)
    { int indice = GetIndice(element);
      if (indice >= 0) m_List.RemoveAt(indice);
    }
    public T            RemoveLowest()  // le plus petit
    { int             indiceLowest = -1;
      double          lowestScore  = 0;
      for (int i=0; i<m_List.Count; i++)
      { TSortedSetNode<T> a = m_List[i];
        // The first node always seeds the minimum, so the starting value 0 never wins, and the
        // strict less-than keeps the earliest of equal scores. With scores 3, 1, 1, the node at
        // index 1 is removed. The set must not be empty, or the index stays -1.
        if (indiceLowest == -1 || a.m_Score < lowestScore)
        { indiceLowest = i;
          lowestScore  = a.m_Score;
        }
      }
      TSortedSetNode<T> node = m_List[indiceLowest];
      m_List.RemoveAt(indiceLowest);
      return node.m_Element;
    }
    public T            RemoveBigest()   // le plus grand
    { int             indiceBigest = -1;
      double          bigestScore  = 0;
      for (int i=0; i<m_List.Count; i++)
      { TSortedSetNode<T> a = m_List[i];
        // Mirror of RemoveLowest using greater-than: with scores 2, 5, 5, the node at index 1 is
        // removed, and ties keep the earliest node.
        if (indiceBigest == -1 || a.m_Score > bigestScore)
        { indiceBigest = i;
          bigestScore  = a.m_Score;
        }
      }
      TSortedSetNode<T> node = m_List[indiceBigest];
      m_List.RemoveAt(indiceBigest);
      return node.m_Element;
    }
    private int GetIndice (T element)
    { for (int i=0; i<m_List.Count; i++)
      { TSortedSetNode<T> a = m_List[i];
        // Equals is called on each stored element, so stored elements must be non-null for this
        // search. Contains, SetScore and Remove all depend on this lookup.
        if (a.m_Element.Equals(element)) return i;
      }
      return -1;
    }
    /// <summary>
    /// Adds each element of other that is not yet present, scored by keyToSortValue. Each Contains
    /// is a linear scan, so the cost grows with Count times the size of other. A duplicate inside
    /// other is added once, because the first copy is already in the list when the second is
    /// checked.
    /// </summary>
    public void UnionWith(ICollection<T> other,Func<T,double> keyToSortValue)
    { foreach(T t in other) if (!Contains(t)) Add(t,keyToSortValue(t));
    }
  }
  internal class TSortedSetNode<T>
  { internal T       m_Element;
    internal double  m_Score;
  }
}
