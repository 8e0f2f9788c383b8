/*
 * Lets objects be killed explicitly and makes every holder pointing at them (lists, dictionaries,
 * single references) drop them. A TKillable keeps weak references to each registered holder, so it
 * does not keep its holders alive. Holders register when they take an item and unregister when
 * they release it. On Kill, every live holder first drops the item, then in a second pass raises
 * its event, and finally the killable lets go of its references. Released WeakReference objects
 * can be pooled per thread and reused by later registrations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Generic;

public class TKillable : TSuper
{
    /// <summary>
    /// One weak reference per registration, so a list holding the same item twice appears here
    /// twice.
    /// </summary>
    TListStruct10<WeakReference> m_List;
    private Boolean m_Killed;
    public Boolean Killed { get { return m_Killed; } }

    private Boolean m_RootCalled;

    /// <summary>
    /// ThreadStatic gives each thread its own pool, created lazily by the helpers below.
    /// </summary>
    [ThreadStatic]
    private static TList<WeakReference> m_Cache;

    void AddToCache(WeakReference weakReference)
    {
        if (m_Cache == null) m_Cache = new TList<WeakReference>();
        m_Cache.Add(weakReference);
    }

    void AddToCache(ref TListStruct10<WeakReference> list)
    {
        if (m_Cache == null) m_Cache = new TList<WeakReference>();
        for(Int32 i = 0; i < list.Count; i++)
            m_Cache.Add(list[i]);
    }

    /// <summary>
    /// Retargets the last pooled reference, so nothing is allocated while the pool has entries;
    /// only a fresh allocation is added to the heap counter.
    /// </summary>
    WeakReference GetFromCacheOrCreate(Object target)
    {
        if (m_Cache == null) m_Cache = new TList<WeakReference>();
        
        if (m_Cache.Count > 0)
        {
            WeakReference w = m_Cache.RemoveLastAndReturnIt();
            w.Target = target;
            return w;
        }

        IncTypeHeapCounter(typeof(System.WeakReference));
        return new WeakReference(target);     
    }

    public TKillable()
	{
    }

    /// <summary>
    /// The finalizer may run on the finalizer thread, whose cache is never reused, so references
    /// are released rather than cached.
    /// </summary>
    ~TKillable()
    {
        DecHeapCounter(typeof(WeakReference), m_List.Count);
        m_List.Clear();
	}

    /// <summary>
    /// Every holder drops the item before any holder sends an event, so a handler already sees all
    /// containers without it. The shown drop callbacks change only their holder, never m_List, so
    /// both loops walk the same entries.
    /// </summary>
    public void Kill()
    {
        m_Killed = true;
        for(Int32 i = 0; i < m_List.Count; i++)
        {
            WeakReference weakReference = (WeakReference)m_List[i];

            TKillableRefBase l = weakReference.Target as TKillableRefBase;
            if (l != null) l.OnKill_RemoveFromList(this);
        }
        
        for (Int32 i = 0; i < m_List.Count; i++)
        {
            WeakReference weakReference = (WeakReference)m_List[i];

            TKillableRefBase l = weakReference.Target as TKillableRefBase;
            if (l != null) l.OnKill_SendEvent(this);
        }

        // Each held reference is let go here, either pooled for reuse or subtracted from the heap
        // counter.
        if (USE_CLIENT_MEMORY_CACHE_ALLOC_OPTIM)
            AddToCache(ref m_List);
        else
            DecHeapCounter(typeof(WeakReference), m_List.Count);

        m_List.Clear();
        // The base OnKilled sets this back to true, so it ends true only when an override calls
        // base.
        m_RootCalled = false;
        OnKilled();
    }

    /// <summary>
    /// Prunes dead references before adding a weak reference to the holder, pooled or newly
    /// allocated depending on the allocation flag.
    /// </summary>
    internal void Register(TKillableRefBase killableRefBase)
    {
        CleanListFromDeadWeakReference_IFN();

        if (USE_CLIENT_MEMORY_CACHE_ALLOC_OPTIM)
        {
            m_List.Add(GetFromCacheOrCreate(killableRefBase));
        }
        else
        {
            m_List.Add(new WeakReference(killableRefBase));
            IncTypeHeapCounter(typeof(System.WeakReference)); 
        }
        AddAllocateCounter_IFN("WeakReference");
    }

    /// <summary>
    /// With 12 entries nothing is checked; with 3 or 20, all are. Survivors keep their order in the
    /// rebuilt list, and dead entries are pooled or uncounted.
    /// </summary>
    private void CleanListFromDeadWeakReference_IFN()
    {
        Int32 deadCount = 0;

        //On Clean que si un certain nombre d'objet, sinon trop couteu en temps
        if (m_List.Count < 5 || m_List.Count % 10 == 0)
        {
            for (Int32 i = 0; i < m_List.Count; i++)
            {
                WeakReference weakReference = (WeakReference)m_List[i];

                if (!weakReference.IsAlive)
                    deadCount++;
            }
        }

        Boolean anyDeadWeakReference = (deadCount > 0);
        if (anyDeadWeakReference)
        {
            TList<WeakReference> newList = new TList<WeakReference>(m_List.Count - deadCount);
            for (Int32 i = 0; i < m_List.Count; i++)
            {
                WeakReference weakReference = (WeakReference)m_List[i];

                if (weakReference.IsAlive)
                    newList.Add(weakReference);
                else
                {
                    if (USE_CLIENT_MEMORY_CACHE_ALLOC_OPTIM)
                        AddToCache(weakReference);
                    else
                        DecHeapCounter(typeof(WeakReference));
                }
            }

            m_List.Clear();
            m_List.AddRange(newList);
        }        
    }

    /// <summary>
    /// Removes only the first reference targeting this holder, so a holder registered twice needs
    /// two calls; with no match nothing changes.
    /// </summary>
    internal void UnRegister(TKillableRefBase killableRefBase)
    {
        WeakReference find = null;
        for (Int32 i = 0; i < m_List.Count; i++)
        {
            WeakReference weakReference = (WeakReference)m_List[i];

            TKillableRefBase l = weakReference.Target as TKillableRefBase; //weakReference peut ne plus etre alive.
            if (killableRefBase == l)
            {
                find = weakReference;
                break;
            }
        }

        if (find != null)
        {
            m_List.Remove(find);
            if (USE_CLIENT_MEMORY_CACHE_ALLOC_OPTIM)
                AddToCache(find);
            else
                DecHeapCounter(typeof(WeakReference));                
        }
    }

    /// <summary>
    /// Kill has already cleared m_List by the time this runs.
    /// </summary>
    protected virtual void OnKilled()
    {
        m_RootCalled = true;
        m_List.Clear();
    }
}

/// <summary>
/// TKillable.Kill calls both callbacks: the first to drop the dead item, and the second, after
/// every holder has dropped it, to report it. The internal constructor limits subclasses to this
/// assembly.
/// </summary>
public abstract class TKillableRefBase : TSuper
{
    /// <summary>
    /// Ne pas appeler directement cette methode. Se servir de OnKilled de TKillable pour supprimer les elements de la liste par exemple.
    /// </summary>
    /// <param name="killable"></param>
    internal abstract void OnKill_RemoveFromList(TKillable killable);
    internal abstract void OnKill_SendEvent(TKillable killable);

    internal TKillableRefBase()
    {
    }
}


/// <summary>
/// Each key registers this dictionary once, so a killed key disappears from it along with its
/// value.
/// </summary>
public class TKillableDico<TKey, TValue> : TKillableRefBase, IDictionary<TKey, TValue> where TKey : TKillable
{
    private TDictionary<TKey, TValue> m_Dico;

    public TKillableDico()
    {
        m_Dico = new TDictionary<TKey, TValue>();
    }

    internal override void OnKill_RemoveFromList(TKillable killable)
    {
        m_Dico.Remove(killable as TKey);
    }

    internal override void OnKill_SendEvent(TKillable killable)
    {
        
    }

    public void Add(TKey key, TValue value)
    {
        m_Dico.Add(key, value);
        key.Register(this);
    }

    public Boolean ContainsKey(TKey key)
    {
        return m_Dico.ContainsKey(key);
    }

    public ICollection<TKey> Keys
    {
        get { return m_Dico.Keys; }
    }

    /// <summary>
    /// Unregistering an absent key finds no reference and changes nothing.
    /// </summary>
    public Boolean Remove(TKey key)
    {
        key.UnRegister(this);
        return m_Dico.Remove(key);
    }

    public Boolean TryGetValue(TKey key, out TValue value)
    {
        return m_Dico.TryGetValue(key, out value);
    }

    public ICollection<TValue> Values
    {
        get { return m_Dico.Values; }
    }

    public TValue this[TKey key]
    {
        get { return m_Dico[key]; }
        // Registers only for a new key, so replacing an existing key's value keeps a single
        // registration.
        set 
        {
            if (!m_Dico.ContainsKey(key))
                key.Register(this);

            m_Dico[key] = value; 
        }
    }

    public void Add(KeyValuePair<TKey, TValue> item)
    {
        m_Dico.Add(item.Key, item.Value);
        item.Key.Register(this);
    }

    /// <summary>
    /// Keys unregister before the dictionary empties, so later kills no longer reach it.
    /// </summary>
    public void Clear()
    {
        foreach (TKey t in m_Dico.Keys)
            t.UnRegister(this);
            
        m_Dico.Clear();
    }

    /// <summary>
    /// Matches on the key only; the value is not compared.
    /// </summary>
    public Boolean Contains(KeyValuePair<TKey, TValue> item)
    {
        return m_Dico.ContainsKey(item.Key);
    }

    public Int32 Count
    {
        get { return m_Dico.Count; }
    }

    public Boolean IsReadOnly
    {
        get { return false; }
    }

    public Boolean Remove(KeyValuePair<TKey, TValue> item)
    {
        item.Key.UnRegister(this);
        return m_Dico.Remove(item.Key);
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
        return m_Dico.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return m_Dico.GetEnumerator();
    }

    public void CopyTo(KeyValuePair<TKey, TValue>[] array, Int32 arrayIndex)
    {

    }

    /// <summary>
    /// Yields the first key enumerated, or null when empty.
    /// </summary>
    public TKey RandomFirst()
    {
        foreach(TKey t in m_Dico.Keys)
            return t;

        return null;
    }
}

/// <summary>
/// Each occurrence is one registration: adding an item twice registers it twice, and removing one
/// occurrence unregisters once.
/// </summary>
public class TKillableList<T> : TKillableRefBase, IList<T> where T : TKillable
{
    private TListStruct10<T> m_List;

    public TKillableList()
    {
    }

    public void Add(T killable)
    {
        killable.Register(this);
        m_List.Add(killable);
    }

    /// <summary>
    /// Skips items already present, keeping one registration per item.
    /// </summary>
    public void Add_IFN(T killable)
    {
        if(!Contains(killable)) Add(killable);
    }

    public void Add_IfNotNull(T killable)
    {
        if(killable != null)
            Add(killable);
    }

    public void AddRange(TKillableList<T> killableList)
    {
        for (Int32 i = 0; i < killableList.Count; ++i)
        {
            T t = killableList[i];
            Add(t);
        }
    }

    public void AddRange_IFN(TKillableList<T> killableList)
    {
        for (Int32 i = 0; i < killableList.Count; ++i)
        {
            T t = killableList[i];
            Add_IFN(t);
        }
    }

    public void AddRange(TList<T> list)
    {
        for (Int32 i = 0; i < list.Count; ++i)
        {
            T t = list[i];
            Add(t);
        }
    }

    public void AddRange_IFN(TList<T> list)
    {
        for (Int32 i = 0; i < list.Count; ++i)
        {
            T t = list[i];
            Add_IFN(t);
        }
    }

    public void RemoveAt(Int32 indice)
    {
        TKillable t = (TKillable)m_List[indice];
        m_List.RemoveAt(indice);
        t.UnRegister(this);
    }

    public Boolean Contains(T killable)
    {
        return m_List.Contains(killable);
    }

    public Int32 Count
    {
        get { return m_List.Count; }
    }

    public TList<T> CopyOfList()
    {
        TList<T> r = new TList<T>();

        for (Int32 i = 0; i < m_List.Count; ++i)
        {
            r.Add(m_List[i]);
        }

        return r;
    }

    /// <summary>
    /// Removes one occurrence. Kill calls this once per registration, so an item added twice is
    /// removed twice.
    /// </summary>
    internal override void OnKill_RemoveFromList(TKillable killable)
    {
        m_List.Remove(killable as T);
    }

    internal override void OnKill_SendEvent(TKillable killable)
    { 
        
    }

    #region IList<T> Membres

    public IEnumerator<T> GetEnumerator()
    {
        return m_List.GetEnumerator();
    }

    #endregion

    #region IList<T> Membres

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return m_List.GetEnumerator();
    }

    public T this[Int32 index]
    {
        get
        {
            return m_List[index];
        }
        // Registrations are swapped only when a different item is stored.
        set
        {
            if (m_List[index] != value)
            {
                m_List[index].UnRegister(this);

                m_List[index] = value;
                m_List[index].Register(this);
            }
        }
    }

    /// <summary>
    /// With startIndex 2 and count 3, items 2, 3 and 4 are released before the block is removed.
    /// </summary>
    public void RemoveRange(Int32 startIndex, Int32 count)
    {
        for (Int32 i = startIndex; i < startIndex + count; i++)
        {
            T t = m_List[i];
            t.UnRegister(this);
        }

        m_List.RemoveRange(startIndex, count);
    }

    public Int32 IndexOf(T killable)
    {
        return m_List.IndexOf(killable);
    }

    public void Clear()
    {
        RemoveRange(0, Count);
    }

    /// <summary>
    /// Compares by reference and position, so the same items in another order are unequal.
    /// </summary>
    public Boolean IsEqual(TKillableList<T> list)
    {
        if (list.Count != this.Count)
            return false;

        for (Int32 i = 0; i < Count; ++i)
        {
            if (m_List[i] != list[i])
                return false;
        }

        return true;
    }

    /// <summary>
    /// Each Kill removes the item from this list through OnKill_RemoveFromList, shrinking Count
    /// until the loop ends.
    /// </summary>
    public void KillAllElements()
    {
        while (m_List.Count > 0)
        {
            T t = m_List[m_List.Count - 1];
            t.Kill();
        }
    }

    public T First
    {
        get
        {
            if (m_List.Count == 0) return null;

            return m_List[0];
        }
    }

    public T FirstWithConditionOrNull(Predicate<T> predicate)
    {
        for (Int32 i = 0; i < m_List.Count; i++)
        {
            T t = m_List[i];
            if (predicate(t)) return t;
        }

        return null;
    }

    public void Sort(IComparer<T> comparer)
    {
        m_List.Sort(comparer);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        for (int i = 0; i < m_List.Count; i++)
        {
            array[arrayIndex + i] = m_List[i];
        }
    }

    public Boolean IsReadOnly
    {
        get { return false; }
    }

    public Boolean Remove(T killable)
    {
        m_List.Remove(killable);
        killable.UnRegister(this);
        return true;
    }

    public void Insert(Int32 index, T killable)
    {
        killable.Register(this);
        m_List.Insert(index, killable);
    }

    /// <summary>
    /// For two non-empty lists under 20 items each, registrations are reconciled rather than
    /// rebuilt. Items absent from the new list unregister. Each occurrence in the new list
    /// registers only when it goes beyond the copies the old list held. Otherwise everything is
    /// cleared and re-added.
    /// </summary>
    public void ReplaceBy(TList<T> list)
    {
        if (list != null && list.Count > 0 && m_List.Count > 0
            && list.Count < 20 && m_List.Count < 20)
        {
            for (Int32 i = 0; i < m_List.Count; ++i)
            {
                T t = m_List[i];
                if (!list.Contains(t))
                {
                    t.UnRegister(this);
                }
            }
            // Old [A, B], new [A, A, C]: B was released above; the first A counts 0 earlier copies
            // against 1 present and keeps its old registration; the second A counts 1 against 1
            // and registers; C registers.
            for (Int32 i = 0; i < list.Count; ++i)
            {
                T t = list[i];
                Int32 before = 0;
                for (Int32 j = 0; j < i; ++j)
                    if (list[j] == t) before++;
                Int32 present = 0;
                for (Int32 j = 0; j < m_List.Count; ++j)
                    if (m_List[j] == t) present++;
                if (before >= present)
                    t.Register(this);
            }
            m_List.Clear();
            m_List.AddRange(list);
        }
        else
        {
            Clear();
            if (list != null) AddRange(list);
        }
    }
    #endregion
}


/// <summary>
/// Reports every kill to the listener, after the element has already left this list.
/// </summary>
public class TKillableListWithEvent<T> : TKillableList<T> where T : TKillable
{
    private readonly IOnKillableElementKilled m_IOnKillableElementKilled;

    public TKillableListWithEvent(IOnKillableElementKilled iOnKillableElementKilled)
    {
        this.m_IOnKillableElementKilled = iOnKillableElementKilled;
    }

    internal override void OnKill_SendEvent(TKillable killable)
    {
        base.OnKill_SendEvent(killable);
        m_IOnKillableElementKilled.OnKillableElementKilled(killable, this);
    }
}

public class TKillableListWithEventOnlyWhenEmpty<T> : TKillableList<T> where T : TKillable
{
    private readonly IOnKillableElementKilled m_IOnKillableElementKilled;

    public TKillableListWithEventOnlyWhenEmpty(IOnKillableElementKilled iOnKillableElementKilled)
    {
        this.m_IOnKillableElementKilled = iOnKillableElementKilled;
    }

    /// <summary>
    /// With [A, B], killing A leaves Count at 1 and sends nothing; killing B then fires the event.
    /// </summary>
    internal override void OnKill_SendEvent(TKillable killable)
    {
        base.OnKill_SendEvent(killable);
        if(this.Count == 0)
            m_IOnKillableElementKilled.OnKillableElementKilled(killable, this);
    }
}

/// <summary>
/// Holds at most one killable and becomes null when it is killed.
/// </summary>
public class TKillableRef<T> : TKillableRefBase where T : TKillable
{
    private T m_Killable;

    public TKillableRef()
    {
        m_Killable = null;
    }

    public TKillableRef(T t)
    {
        m_Killable = null;
        Set(t);
    }

    /// <summary>
    /// Setting the held instance again does nothing. Set(null) only releases the old one.
    /// </summary>
    public void Set(T killable)
    {
        if (killable != m_Killable)
        {
            if (m_Killable != null) m_Killable.UnRegister(this);

            m_Killable = killable;

            if (m_Killable != null) m_Killable.Register(this);
        }
    }

    public T Get()
    {
        return m_Killable;
    }

    internal override void OnKill_RemoveFromList(TKillable killable)
    {
        m_Killable = null;
    }

    internal override void OnKill_SendEvent(TKillable killable)
    {
        
    }
}

/// <summary>
/// Get keeps returning the killed instance, since this drop callback leaves m_Killable set. Kill
/// still clears the killable's references, so a later Set's UnRegister finds nothing.
/// </summary>
public class TKillableRefNoKill<T> : TKillableRef<T> where T : TKillable
{
    public TKillableRefNoKill()
    {
    }

    internal override void OnKill_RemoveFromList(TKillable killable)
    {
        
    }
}

public class TKillableRefWithEvent<T> : TKillableRef<T> where T : TKillable
{
    private IOnKillableElementKilled m_IOnKillableElementKilled;

    public TKillableRefWithEvent(IOnKillableElementKilled iOnKillableElementKilled)
    {
        this.m_IOnKillableElementKilled = iOnKillableElementKilled;
    }

    /// <summary>
    /// Runs after the drop pass, so Get already returns null when the listener is called.
    /// </summary>
    internal override void OnKill_SendEvent(TKillable killable)
    {
        base.OnKill_SendEvent(killable);
        m_IOnKillableElementKilled.OnKillableElementKilled(killable, this);
    }
}
