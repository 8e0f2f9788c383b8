/*
 * Stack kept in a struct that stores its first hundred items in ten fixed groups of ten, and takes
 * a heap TStack<T> only beyond that. Push and Pop move m_Indice and m_MiniCount together to pick
 * the group. Overflow stacks are borrowed from, and returned to, a static cache shared under a
 * lock by every instance with the same T.
 */
namespace Common.Generic
{
  ////////////////////////////////////////////////////////
  // MessageCollec declaration
  //
  public class MessageCollec: MessageExeption 
  {
    public MessageCollec (string message) : base("Utilisation de Collec " + message) {}
  }
  
  // Utiliser avec parcimonie et pas dans de grosses structures en memoire, a cause des instance de TStack
  public struct TStackStruct<T>
  {
    private const int        MAX_COUNT = 100;
    private int              m_Count;
    private int              m_MiniCount;
    private int              m_Indice;
    private T10Struct<T> m_0,m_1,m_2,m_3,m_4,m_5,m_6,m_7,m_8,m_9;
    private TStack<T>        m_Stack;
    static  private TList<TStack<T>>   m_Cache = new TList<TStack<T>>();
    public int Count { get { return m_Count; } }
    public void Push(T t)
    { if (m_Count < MAX_COUNT) 
      { switch (m_Indice)
        { case 0: m_0.Push(t); break;  case 1: m_1.Push(t); break;  case 2: m_2.Push(t); break;
          case 3: m_3.Push(t); break;  case 4: m_4.Push(t); break;  case 5: m_5.Push(t); break;
          case 6: m_6.Push(t); break;  case 7: m_7.Push(t); break;  case 8: m_8.Push(t); break;
          case 9: m_9.Push(t); break;
        }
        m_Count++;
        m_MiniCount++;
        // After ten pushes into a group, the position moves to the next group, so the push made at
        // count 22 lands in m_2 as its third item.
        if (m_MiniCount == 10) { m_MiniCount = 0; m_Indice++; }
      }
      else
      { if (m_Count == MAX_COUNT && m_Stack == null)
        { lock(m_Cache) { if (m_Cache.Count>0) m_Stack = m_Cache.RemoveLastAndReturnIt(); else m_Stack = new TStack<T>(); }
        }
        m_Stack.Push(t);
        m_Count++;
      }
    }
    public T Pop()
    { m_Count--;
      if (m_Count >= MAX_COUNT) return m_Stack.Pop();
      m_MiniCount--;
      // Reverses Push: from group 1 at position 0, the mini count drops to -1 and wraps to 9 in
      // group 0, which is the group holding the item pushed last.
      if (m_MiniCount== -1) { m_MiniCount = 9; m_Indice--; }
      switch (m_Indice)
      { case 0: return m_0.Pop();  case 1: return m_1.Pop();   case 2: return m_2.Pop();
        case 3: return m_3.Pop();  case 4: return m_4.Pop();   case 5: return m_5.Pop();
        case 6: return m_6.Pop();  case 7: return m_7.Pop();   case 8: return m_8.Pop();
        case 9: return m_9.Pop();
      }
      return default(T);
    }
    public void Release()
    { if (m_Stack!=null)
      { m_Stack.Clear();
        lock(m_Cache) m_Cache.Add(m_Stack);
      }
    }
  }
}
