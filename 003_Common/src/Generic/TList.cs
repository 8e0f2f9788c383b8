/*
 * Extends List<T> with statistics hooks, queue helpers and set-like helpers. Add, Remove,
 * RemoveAt, AddRange and Clear hide the base methods with new. They report to TSuper only when
 * called through a TList reference; calls through List<T> or an interface skip the statistics.
 */
using System.Collections.Generic;
using Common.Base;
using Common.RealTime;

namespace Common.Generic
{
  /// <summary>
  /// Modify default behavior to add usefull method
  /// </summary>
  /// <typeparam name="T"></typeparam>
  public class TList<T>:List<T>
  {
    //==========
    public TList()
    {
      CommonInit();
    }
    //==========
    public TList(int capacity)
      : base(capacity)
    {
        CommonInit();
    }
    //==========
    public TList(ICollection<T> collection)
    {
      // Goes through this class's AddRange so the initial items are counted.
      CommonInit();
      AddRange(collection);
    }
    //==========
    private void CommonInit()
    {
      TSuper.AddAllocateCounter_IFN(this.GetType());
      TSuper.IncHeapCounter(this);
    }
    //==========
    public T RemoveLastAndReturnIt()
    {
      // On an empty list Count - 1 is -1, and the indexer throws ArgumentOutOfRangeException.
      T tResult = this[Count - 1];
      this.RemoveAt(Count - 1);
      return tResult;
    }
    //==========
    public bool Add_IFN(T t)
    {
      // Linear scan, so building a list this way costs time proportional to the square of its
      // length.
      if (! this.Contains(t))
      {
        this.Add(t);
        return true;
      }
      return false;
    }
    //==========
    // Just define new, but clearly this should be taken into account in all methods
    public new void Clear()
    {
      base.Clear();
      // Reported after clearing, so the count passed is 0.
      TSuper.RemoveFromBigContainerStatistics_IFN(this, Count);
    }
    //==========
    // JUST for MIGRATION FROM TArray
    // because TArray was a reference and a class at the same time, we want to use c# syntactil sugar
    public TList <T> Add (T t)
    {
      base.Add(t);
      TSuper.AddToBigContainerStatistics_IFN(this, Count);
      // Returns the list so calls can be chained, for example list.Add(a).Add(b).
      return this;
    }
    //==========
    public bool Remove(T t)
    {
      bool result = base.Remove(t);
      TSuper.RemoveFromBigContainerStatistics_IFN(this, Count);
      return result;
    }
    //==========
    // Define define new keyword
    public void RemoveAt(int index)
    {
      base.RemoveAt(index);
      TSuper.RemoveFromBigContainerStatistics_IFN(this, Count);
    }
    //==========
    public void AddRange(IEnumerable<T> collection)
    {
      base.AddRange(collection);
      TSuper.AddToBigContainerStatistics_IFN(this, Count);
    }
    //==========
    public T GetRandom()
    {
      int tIndex = TSuper.RandomIntBetweenZeroAnd(Count);
      return this[tIndex];
    }
    //==========
    public TList <T> Clone()
    {
      TList <T> tResult = new TList <T> ();
      // Shallow copy: the new list holds the same element references.
      tResult.AddRange(this);
      return tResult;
    }
    //==========
    public bool IsSorted(IComparer<T> comparer)
    {
      if (Count <= 1)
      {
        return true;
      }
      for (int i = 0; i < Count - 1; i++)
      {
        // Fails on the first adjacent pair in decreasing order; equal neighbours are allowed, so
        // 1, 2, 2, 3 counts as sorted.
        if (comparer.Compare(this[i], this[i+1]) > 0)
        {
          return false;
        }
      }
      return true;
    }
    //==========
    public bool HasDoblon()
    {
      if (Count < 2)
      {
        return false;
      }
      TSet<T> set = new TSet<T>();
      foreach (T t in this)
      {
        set.Add(t);
      }
      // The set drops repeats, so fewer set entries than items means a duplicate: 1, 2, 1 gives 2
      // entries against 3 items.
      return (set.Count < Count);
    }
    //==========
    public void AddIfNotNull(T t)
    {
      // For a non-nullable value type T this test is always true, so the item is always added.
      if (t != null)
      {
        Add(t);
      }
    }
    //==========
    public bool IsEqual(TList<T> other)
    {
      if (other == null)
      {
        return false;
      }
      if (other.Count != this.Count)
      {
        return false;
      }
      for (int i = 0; i < this.Count; i++)
      {
        if (! this[i].Equals(other[i]))
        {
          return false;
        }
      }
      return true;
    }
    //==========
    public T Dequeue()
    {
      // Removing index 0 shifts every remaining item down, so each dequeue costs time proportional
      // to Count; an empty list throws.
      T tResult = this[0];
      this.RemoveAt(0);
      return tResult;
    }
    //==========
    public void Enqueue(T t)
    {
      Add(t);
    }
  }
}
