// Mt file
using System.Collections.Generic;
using System.Threading;

namespace Common.Generic
{
  public class TSynchronizedBroadcastSet<T,U>: TSuper
  {
    private TDictionary<T,TSet<U>>  m_Dico;
    public TSynchronizedBroadcastSet() { m_Dico = new TDictionary<T, TSet<U>>(); }
    public bool ContainsSource(T source)
    { bool b;
      lock (m_Dico) b = m_Dico.ContainsKey(source);
      return b;
    }
    public TList<U> CopyOfDestinations(T source)
    { TList<U> l=new TList<U>();
      // The destinations are copied while the lock is held, so callers can enumerate the result
      // without it; an unknown source yields an empty list.
      lock (m_Dico)
      { if (m_Dico.ContainsKey(source))
        { foreach(U u in m_Dico[source])
          { l.Add(u);
          }
        }
      }
      return l;
    }
    public void RemoveSource(T source)                        { lock (m_Dico) m_Dico.Remove(source); }
    public void RemoveSource_IFN(T source)                    { lock (m_Dico) m_Dico.Remove(source); }
    public void AddDestination(T source,U dest)               { lock (m_Dico) { if (!m_Dico.ContainsKey(source)) m_Dico[source]=new TSet<U>(); m_Dico[source].Add(dest); } }
    public void AddDestination_IFN(T source,U dest)           { lock (m_Dico) { if (!m_Dico.ContainsKey(source)) m_Dico[source]=new TSet<U>(); m_Dico[source].Add(dest); } }
    /// <summary>
    /// Unlike the _IFN variant, this reads m_Dico[source] directly, so the source must exist.
    /// </summary>
    public void RemoveDestination(T source,U dest)            { lock (m_Dico) m_Dico[source].Remove(dest); }
    public void RemoveDestination_IFN(T source,U dest)        { lock (m_Dico) { if (m_Dico.ContainsKey(source)) m_Dico[source].Remove(dest); } }
    public TList<T> RemoveDestinationEverywhere(U dest)
    { lock (m_Dico)
      { TList<T> a = new TList<T>();
        foreach(T t in m_Dico.Keys)
        { m_Dico[t].Remove(dest);
          if (m_Dico[t].Count==0) a.Add(t);
        }
        // Emptied sources are collected first and removed after the loop, because a Dictionary
        // cannot be changed while its Keys are enumerated. The removed sources are returned.
        foreach(T t in a) m_Dico.Remove(t);
        return a;
      }
    }
  }

  public class TSpinLock
  {
    private int m_Locked;
    /// <summary>
    /// Busy-waits until it swaps 0 to 1. It is not reentrant, so acquiring twice on one thread
    /// spins forever.
    /// </summary>
    public void Acquire() { while (Interlocked.CompareExchange(ref m_Locked,1,0) != 0) { } }
    public void Release() { m_Locked = 0; }
  }
}
