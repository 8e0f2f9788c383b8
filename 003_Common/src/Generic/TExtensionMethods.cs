using System.Collections.Generic;
using Common.Base;
using Common.Geom;

namespace Common.Generic
{
  public static class TExtensionMethods
  {
    /// <summary>
    /// Retourne node.Next, 
    /// ou le premier element de la liste si node.Next is null.
    /// </summary>
    public static LinkedListNode<T> Next_Cycling_IFN<T>(this LinkedListNode<T> node)
    {
      LinkedListNode<T> nextNode = node.Next;
      if (nextNode == null)
      {
        nextNode = node.List.First;
      }
      return nextNode;
    }
  }
}
