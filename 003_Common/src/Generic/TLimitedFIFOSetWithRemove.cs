using System;
using Common.Base;

namespace Common.Generic
{
  /// <summary>
  /// A FIFO (First In, First Out) class with the possibility to remove an element
  /// It knows the first element, and remove the oldest when msxSize is reached. 
  /// </summary>
  public class TLimitedFIFOSetWithRemove<T> : TLimitedFIFOSet<T>
  where T : class
  {
    //==========
    public TLimitedFIFOSetWithRemove(int size)
      :base (size)
    {
    }
    //==========
    //Return true if removed
    public bool Remove(T t)
    {
      for (int indice = 0; indice < m_Count; indice++)
      {
        // Index so that we start with the oldest element
        int realIndice = indice + m_Next - m_Count;
        if (realIndice < 0)
        {
          realIndice+= m_Size;
        }
        // Matching uses reference identity, not Equals.
        if (object.ReferenceEquals(m_Array[realIndice], t))
        {
          // Decale tout a gauche a partir de la position du element a supprimer,
          // pour combler le trou
          for (int i=indice+1; i < m_Count; i++)
          {
            int realIndexForRightElement = i + m_Next - m_Count;
            if (realIndexForRightElement < 0)
            {
              realIndexForRightElement += m_Size;
            }
            m_Array[realIndice] = m_Array[realIndexForRightElement];
            
            // We start with the next element
            realIndice = realIndexForRightElement;
          }
          m_Count -- ;
          // The freed slot is the one just before the old write position, so the next Add reuses
          // it.
          m_Next--;
          if (m_Next < 0)
          {
            m_Next = m_Size-1;
          }
          // The vacated slot is nulled so it does not keep a reference alive.
          m_Array[m_Next] = null;
          return true;
        }
      }
      return false;
    }
  }
}
