/*
 * More small value holders and resource helpers. TTriplet, TQuadruplet and TQuintuplet are mutable
 * reference-type tuples deriving from TSuper, and the Struct variants hold the same values as
 * value types. TPool<T> recycles IPoolable objects up to a fixed cache size, calling
 * ConstructorCode when an object is handed out and DestructorCode when it is returned.
 * TPoolOfStruct<T> hands out integer slots in a growable array of structs. TReaderWriterLock is a
 * monitor-based lock that admits many readers or one writer, and a waiting writer blocks new
 * readers.
 */
using System;
using System.Threading;

namespace Common.Generic
{
  public class TTriplet<T,U,V>: TSuper
  {
    public T      First  { get; set; }
    public U      Second { get; set; }
    private V     m_V;
    public V      Third { get { return m_V; } set { m_V = value; } }
    public        TTriplet() {}
    public        TTriplet(T t,U u,V v) { First=t; Second=u; m_V=v; }
  }
  public class TQuadruplet<T,U,V,W>: TSuper
  {
    public T      First  { get; set; }
    private U     m_U;
    public U      Second { get {return m_U;} set { m_U=value; } }
    private V     m_V;
    public V      Third { get {return m_V;} set { m_V=value; } }
    private W     m_W;
    public W      Fourth { get {return m_W;} set { m_W=value; } }
    public        TQuadruplet() {}
    public        TQuadruplet(T t,U u,V v,W w) { First=t; m_U=u; m_V=v; m_W=w; }
  }
  public class TQuintuplet<T,U,V,W,X>: TSuper
  {
    public T      First  { get; set; }
    private U     m_U;
    public U      Second {get {return m_U;} set { m_U=value; } }
    private V     m_V;
    public V      Third {get {return m_V;} set { m_V=value; } }
    private W     m_W;
    public W      Fourth {get {return m_W;} set { m_W=value; } }
    private X     m_X;
    public X      Fifth {get {return m_X;} set { m_X=value; } }
    public        TQuintuplet() {  }
    public        TQuintuplet(T t,U u,V v,W w,X x) { First=t; m_U=u; m_V=v; m_W=w; m_X=x; }
  }
  
  //
  // Plusieurs régles
  //     - Aucun champ public (seulement des accesseurs)
  //     - Trés économe en alloc mémoire
  //
  public struct TPairStruct<T,U>
  {
    private T      m_T;
    public T       First { get{return m_T;} set{ m_T=value; } }
    private U      m_U;
    public U       Second {get{return m_U;} set{ m_U=value; } }
    public         TPairStruct(T t,U u)  { m_T=t; m_U = u; }
  }
  
  public struct TTripletStruct<T,U,V>
  {
    private T      m_T;
    public T       First  { get{return m_T;} set{ m_T=value; } }
    private U      m_U;
    public U       Second { set {m_U=value; } get{return m_U;} }
    private V      m_V;
    public V       Third { set {m_V=value; }get{return m_V;} }
    public         TTripletStruct(T t,U u,V v) { m_T=t; m_U=u; m_V=v; }
  }
  
  public struct TQuadrupletStruct<T,U,V,W>
  {
    private T      m_T;
    public T       First { set {m_T=value; } get{return m_T;} }
    private U      m_U;
    public U       Second { set {m_U=value; } get{return m_U;} }
    private V      m_V;
    public V       Third { set {m_V=value; } get{return m_V;} }
    private W      m_W;
    public W       Fourth { set {m_W=value; } get{return m_W;} }
    public         TQuadrupletStruct(T t,U u,V v,W w) { m_T=t; m_U=u; m_V=v; m_W=w; }
  }
  
  public struct TQuintupletStruct<T,U,V,W,X>
  {
    private T      m_T;
    public T       First { set {m_T=value; } get{return m_T;} }
    private U      m_U;
    public U       Second { set {m_U=value; } get{return m_U;} }
    private V      m_V;
    public V       Third { set {m_V=value; } get{return m_V;} }
    private W      m_W;
    public W       Fourth { set {m_W=value; } get{return m_W;} }
    private X      m_X;
    public X       Fifth { set {m_X=value; } get{return m_X;} }
    public TQuintupletStruct(T t,U u,V v,W w,X x) 
    { m_T=t; m_U=u; m_V=v; m_W=w; m_X=x; }
  }

  public class TPool<T>: TSuper where T: IPoolable, new()
  {
    /// <summary>
    /// When false, Alloc always creates a new T and Free discards the object, while both still run
    /// ConstructorCode and DestructorCode.
    /// </summary>
    static private bool USE_POOL = true;
    private TList<T>           m_Cache;
    /// <summary>
    /// Maximum number of cached objects; Free drops any object returned while the cache already
    /// holds this many.
    /// </summary>
    private int                m_Size;
    public TPool(int size)
    { m_Size  = size;
    
      m_Cache = new TList<T>(size);
      if (USE_POOL) 
      { TList<T> list = new TList<T>(size);
        // Warm-up: the first loop creates size new objects because the cache is empty, and the
        // second returns them all, filling the cache to capacity. Each object has therefore run
        // ConstructorCode and DestructorCode once before its first real use.
        for(int i=0; i<size; i++) list.Add(Alloc());
        for(int i=0; i<size; i++) Free(list[i]);
      }
    }
    
    public T Alloc()
    { T t;
      // Reuses the most recently freed object first. ConstructorCode runs on both reused and new
      // objects, so it is where an object's state is set for each use.
      if (USE_POOL && m_Cache.Count > 0) t = m_Cache.RemoveLastAndReturnIt();
      else
      { t = new T();
      }
      t.ConstructorCode();
      return t;
    }
    
    public void Free(T t)
    { t.DestructorCode();
      if (USE_POOL && m_Cache.Count < m_Size) m_Cache.Add(t);
    }
  }
  
  public class TPoolOfStruct<T> : TSuper where T: struct
  {
    private T[]         m_Array;
    private TList<int>  m_FreeIndices;
    private int         m_Size;
    public T[]          Elements { get { return m_Array; } }
    public TPoolOfStruct(int initialSize)
    { m_Size        = initialSize;
      m_Array       = new T[initialSize];
      m_FreeIndices = new TList<int>(initialSize);
      // Free indices are stored highest first, so RemoveLastAndReturnIt hands out the lowest slot
      // first: with size 3 the list is [2,1,0], and Alloc returns 0, then 1, then 2.
      for (int i=0; i<initialSize; i++) m_FreeIndices.Add(initialSize-(i+1));
    }
    /// <summary>
    /// True when every array slot is on the free list.
    /// </summary>
    public bool IsCleared { get { return m_FreeIndices.Count == m_Array.Length; } }
    public void Clear()
    { m_FreeIndices.Clear();
      for (int i=0; i<m_Size; i++) { m_FreeIndices.Add(m_Size-(i+1)); m_Array[i] = default(T); }
    }
    public int  Alloc()
    { if (m_FreeIndices.Count>0) { int index = m_FreeIndices.RemoveLastAndReturnIt(); return index; }
      // When no slot is free, the array grows by the initial size and the new indices are queued
      // in the same descending order. With length 3 and size 3, the array becomes 6 long, indices
      // 5, 4 and 3 are added, and the recursive call returns 3. Elements then returns the new
      // array, so a reference taken earlier still points at the old one.
      T[] array = new T[m_Array.Length+m_Size];
      Array.Copy(m_Array,array,m_Array.Length);
      for (int i=0; i<m_Size; i++) m_FreeIndices.Add(m_Array.Length+m_Size-(i+1));
      m_Array = array;
      return Alloc();
    }
    /// <summary>
    /// Only records the index as free; the slot keeps its contents, and a later Alloc returns it as
    /// is.
    /// </summary>
    public void Free(int indice) { m_FreeIndices.Add(indice); }
  }
  
  public sealed class TReaderWriterLock: TSuper
  {
    private readonly object m_CriticalSection = new object();
    private int             m_NbActiveReaders;
    private bool            m_IsActiveWriter;
    public bool             IsActiveWriter       { get { return m_IsActiveWriter; } }
    private int             m_WriterThreadId     = -1;
    private int             m_UniqueAllowedWriteThreadIdOrNegative;
    public int              WriterThreadId       { get { return m_WriterThreadId; } }
    /// <summary>
    /// Lock instance.
    /// </summary>
    /// <param name="uniqueAllowedWriteThreadIdOrNegative">Instance writting only allowed to this thread(if > 0)</param>
    public TReaderWriterLock(Int32 uniqueAllowedWriteThreadIdOrNegative) { m_UniqueAllowedWriteThreadIdOrNegative = uniqueAllowedWriteThreadIdOrNegative; }
    public void AcquireReaderLock()
    { lock (m_CriticalSection)
      { while (m_IsActiveWriter) System.Threading.Monitor.Wait(m_CriticalSection);
        m_NbActiveReaders++;
      }
    }
    public void ReleaseReaderLock()
    { lock (m_CriticalSection) 
      { m_NbActiveReaders--;
        // Wakes every waiter, including a writer that is waiting for the reader count to reach
        // zero.
        System.Threading.Monitor.PulseAll (m_CriticalSection);
      }
    }
    public void AcquireWriterLock()  
    { lock (m_CriticalSection)
      { while (m_IsActiveWriter) Monitor.Wait(m_CriticalSection);
        m_IsActiveWriter = true;
        m_WriterThreadId = Thread.CurrentThread.ManagedThreadId;
        while (m_NbActiveReaders > 0) Monitor.Wait(m_CriticalSection);
      }
    }
    public void ReleaseWriterLock()
    { lock (m_CriticalSection)
      {
        m_IsActiveWriter = false;
        m_WriterThreadId = -1;
        // PulseAll wakes both waiting readers and waiting writers, which then compete for the
        // monitor and re-check their conditions.
        System.Threading.Monitor.PulseAll (m_CriticalSection);
      }
    }

  }
}
