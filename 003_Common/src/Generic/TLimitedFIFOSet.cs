/*
 * Keeps the most recent m_Size items in a ring buffer, overwriting the oldest once full, and
 * records the UTC time of the last Add or Clear. Add does not check for duplicates.
 */
using System;
using Common.Base;

///<summary>
///A FIFO (First In, First Out) class that act like a set.
///Use this to store statistics, it automatically remove older element when max size is reached.
///</summary>
namespace Common.Generic
{
  //**********************************************************
  //**********************************************************
  public class TLimitedFIFOSet<T> : TSuper
  {
    protected T[]  m_Array;
    /// <summary>
    /// m_Next is the slot the next Add writes; the oldest live item sits at m_Next - m_Count,
    /// wrapped by m_Size.
    /// </summary>
    protected int  m_Next;
    protected int  m_Count;
    protected int  m_Size;
    protected DateTime m_DateLastChange;
    //==========
    protected int Size
    {
      get
      {
        return m_Size;
      }
    }
    //==========
    public DateTime DateLastChange
    {
      get
      {
        return this.m_DateLastChange;
      }
    }
    //==========
    public TLimitedFIFOSet(int size)
    {
      m_Size = size;
      m_Array = new T[m_Size];
      m_Next = 0;
      m_Count = 0;
  		this.m_DateLastChange = DateTime.UtcNow;
    }
    //==========
    //Return the previous element to be deleted
    public virtual T Add(T t)
    {
    	this.m_DateLastChange = DateTime.UtcNow;
      T result = default(T);
      // When the buffer is full, the slot about to be overwritten holds the oldest item, and that
      // item is returned; otherwise default(T) is returned. With size 3, after adding a, b and c,
      // adding d returns a and writes slot 0.
      if (m_Count == m_Size)
      {
        // Take the older object
        result = m_Array[m_Next];
      }
      else
      {
        m_Count++;
      }
      m_Array[m_Next] = t;
      m_Next++;
      if (m_Next == m_Size)
      {
        m_Next = 0;
      }
      return result;
    }
    //==========
    public bool Contains(T t)
    {
      for (int indice = 0; indice < m_Count; indice++)
      {
        // Walks from oldest to newest: with size 5, m_Next 1 and m_Count 3, the indices -2, -1 and
        // 0 wrap to 3, 4 and 0.
        int realIndice = indice + m_Next - m_Count;
        if (realIndice < 0)
        {
          realIndice+= m_Size;
        }
        if (m_Array[realIndice].Equals(t))
        {
          return true;
        }
      }
      return false;
    }
    //==========
    public T Last()
    {
      // Reads the slot before m_Next, wrapping to the end; on an empty set this slot holds
      // default(T).
      if (m_Next == 0)
      {
        return m_Array[m_Size-1];
      }
      else
      {
        return m_Array[m_Next-1];
      }
    }
    //==========
    public int Count
    {
      get
      {
        return m_Count;
      }
    }
    //==========
    public TList <T> GetAll()
    {
      TList <T> tList = new TList<T>(m_Count);
      FillWithAll(tList);
      return tList;
    }
    //==========
    public void FillWithAll(TList <T> list)
    {
      // Appends oldest first, without clearing the given list.
      for (int indice = 0; indice < m_Count; indice++)
      {
        int realIndice = indice + m_Next - m_Count;
        if (realIndice < 0)
        {
          realIndice+= m_Size;
        }
        list.Add(m_Array[realIndice]);
      }
    }
    //==========
    public virtual void Clear()
    {
      for (int i = 0; i < m_Size; i++)
      {
        m_Array[i] = default(T);
      }
      m_Next  = 0;
      m_Count = 0;
    	this.m_DateLastChange = DateTime.UtcNow;
    }
  } // Classe TLimitedFIFOSet
}
