/*
 * LinkedList that registers each construction with the TSuper allocation and heap counters.
 */
using System.Collections.Generic;

namespace Common.Generic
{
  public class TLinkedList<T> : LinkedList<T>
  {
    //==========
    public TLinkedList()
    {
      TSuper.AddAllocateCounter_IFN(this.GetType());
      TSuper.IncHeapCounter(this);
    }
  }
}
