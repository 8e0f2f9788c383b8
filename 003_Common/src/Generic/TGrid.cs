/*
 * Indexes items by 2D bounding box in a uniform grid of m_NbX by m_NbY cells covering [0, m_SizeX]
 * by [0, m_SizeY], starting at 1000 by 1000. Each cell holds the set of items whose box overlaps
 * it, and m_Dico keeps each item's clamped box for exact intersection tests and re-indexing. Add
 * grows the covered area when a box reaches past it, clearing every cell and re-adding all items
 * at the new scale. Queries map a box or point to cell indices, then filter cell contents by real
 * intersection.
 */
using System;
using System.Collections.Generic;
using Common.Base;
using Common.Geom;

namespace Common.Generic
{
  public class TGrid<T> : TSuper, IGIS<T>
  {
    private double m_SizeX;
    private double m_SizeY;
    private int    m_NbX;
    private int    m_NbY;
    private TDictionary<T, TBoundingBox2D> m_Dico;
    /// <summary>
    /// Cells are stored row by row: cell (x, y) is at index y * m_NbX + x.
    /// </summary>
    private TSet<T>[] m_Array;
    //==========
    public TGrid(int nbX, int nbY)
    {
      m_NbX = nbX;
      m_NbY = nbY;
      m_SizeX = 1000;
      m_SizeY = 1000;
      m_Array = new TSet<T>[m_NbX * m_NbY];
      m_Dico = new TDictionary<T, TBoundingBox2D>();
      for (int i = 0; i < m_NbX * m_NbY; i++)
      {
        m_Array[i] = new TSet<T>();
      }
    }
    //==========
    public int Count 
    {
      get
      {
        return m_Dico.Count;
      }
    }
    //==========
    private int GetAdjustedX(double x)
    {
      // With m_NbX 10 and m_SizeX 1000, x 250 gives floor(2.5) = 2. x 1000 gives 10 and is clamped
      // to 9. x -5 gives -1 and is clamped to 0.
      int tX = Convert.ToInt32(Math.Floor(((double)m_NbX * x) / m_SizeX));
      return Math.Min(m_NbX - 1, Math.Max(0, tX));  // square brackets [0..m_NbX -1]
    }
    //==========
    private int GetAdjustedY(double y)
    {
      int tY = Convert.ToInt32(Math.Floor(((double)m_NbY * y) / m_SizeY));
      return Math.Min(m_NbY - 1, Math.Max(0, tY));  // square brackets [0..m_NbY -1]
    }
    //==========
    private void Grow_IFN(TVector2D maxVector)
    {
      if (maxVector.X < 0)
      {
        maxVector.X = 0;
      }
      if (maxVector.Y < 0)
      {
        maxVector.Y = 0;
      }
      // Growing changes which cell every coordinate maps to, so all cell sets are emptied and each
      // item is re-added from its stored box. Those re-adds do not grow again because their boxes
      // already fit.
      if (maxVector.X > m_SizeX || maxVector.Y > m_SizeY)
      {
        m_SizeX = Math.Max(m_SizeX, maxVector.X);
        m_SizeY = Math.Max(m_SizeY, maxVector.Y);
        for (int i = 0; i < m_NbX * m_NbY; i++)
        {
          m_Array[i].Clear();
        }
        foreach (T t in m_Dico.Keys)
        {
          this.Add(t, m_Dico[t]);
        }
      }
    }
    //==========
    public void Clear()
    {
      m_Array = new TSet<T>[m_NbX * m_NbY];
      m_Dico = new TDictionary<T, TBoundingBox2D>();
      for (int i = 0; i < m_NbX * m_NbY; i++)
      {
        m_Array[i] = new TSet<T>();
      }
    }
    //==========
    public TBoundingBox2D Add(T t, TBoundingBox2D boundingBox)
    {
      // If out of index, grow
      this.Grow_IFN(boundingBox.Max);

      // Restrict values in positive range
      if (boundingBox.Min.X < 0)
      {
        // Negative coordinates are clamped to 0 before indexing and storing, so a stored box never
        // extends below the origin.
        boundingBox.Min.X = 0;
      }
      if (boundingBox.Min.Y < 0)
      {
        boundingBox.Min.Y = 0;
      }
      if (boundingBox.Max.X < 0)
      {
        boundingBox.Max.X = 0;
      }
      if (boundingBox.Max.Y < 0)
      {
        boundingBox.Max.Y = 0;
      }
      int tMinXIndex = this.GetAdjustedX(boundingBox.Min.X);
      int tMaxXIndex = this.GetAdjustedX(boundingBox.Max.X);
      int tMinYIndex = this.GetAdjustedY(boundingBox.Min.Y);
      int tMaxYIndex = this.GetAdjustedY(boundingBox.Max.Y);

      for (int x = tMinXIndex; x <= tMaxXIndex; x++)
      {
        for (int y = tMinYIndex; y <= tMaxYIndex; y++)
        {
          m_Array[(y * m_NbX) + x].Add(t);
        }
      }
      // An item already present is not removed from its old cells first; Move does that by calling
      // Remove before Add.
      m_Dico[t] = boundingBox;

      // Returns the current covered area, which may have just grown.
      return new TBoundingBox2D(TVector2D.Zero, new TVector2D (this.m_SizeX, this.m_SizeY));
    }
    //==========
    public bool Contains(T t)
    {
      return m_Dico.ContainsKey(t);
    }
    //==========
    public void Remove(T t)
    {
      TBoundingBox2D boundingBox = m_Dico[t];
      // If out of index, grow
      Grow_IFN(boundingBox.Max);

      // Restrict values in positive range
      if (boundingBox.Min.X < 0)
      {
        boundingBox.Min.X = 0;
      }
      if (boundingBox.Min.Y < 0)
      {
        boundingBox.Min.Y = 0;
      }
      // Cells come from the box stored by Add, so the same cells the item was placed in are
      // visited.
      int tMinXIndex = GetAdjustedX(boundingBox.Min.X);
      int tMaxXIndex = GetAdjustedX(boundingBox.Max.X);
      int tMinYIndex = GetAdjustedY(boundingBox.Min.Y);
      int tMaxYIndex = GetAdjustedY(boundingBox.Max.Y);

      for (int x = tMinXIndex; x <= tMaxXIndex; x++)
      {
        for (int y = tMinYIndex; y <= tMaxYIndex; y++)
        {
          m_Array[(y * m_NbX) + x].Remove(t);
        }
      }
      m_Dico.Remove(t);
    }
    //==========
    public TBoundingBox2D Move(T t, TBoundingBox2D boundingBox)       
    {
      Remove(t);
      TBoundingBox2D newBorder = Add(t, boundingBox);
      return newBorder;
    }
    //==========
    public void Select(TBoundingBox2D boundingBox, ref TListStruct10<T> listToFill)
    {
      // An item spanning several cells is found once per cell, so this set stops it from being
      // added to the list twice.
      TSet<T> alreadyAddedElements = new TSet<T>();
      int tMinXIndex = this.GetAdjustedX(boundingBox.Min.X);
      int tMaxXIndex = this.GetAdjustedX(boundingBox.Max.X);
      int tMinYIndex = this.GetAdjustedY(boundingBox.Min.Y);
      int tMaxYIndex = this.GetAdjustedY(boundingBox.Max.Y);

      for (int x = tMinXIndex; x <= tMaxXIndex; x++)
      {
        for (int y = tMinYIndex; y <= tMaxYIndex; y++)
        {
          foreach (T element in m_Array[(y * m_NbX) + x])
          {
            TBoundingBox2D elementBoundingBox = m_Dico[element];
            // Cell membership is coarse; the intersection test drops items whose box only shares a
            // cell with the query.
            if (boundingBox.Intersect(elementBoundingBox) && !alreadyAddedElements.Contains(element))
            {
              alreadyAddedElements.Add(element);
              listToFill.Add(element);
            }
          }
        }
      }
    }
    //==========
    public IEnumerable<T> Pick(TVector2D position)
    {
      int x = this.GetAdjustedX(position.X);
      int y = this.GetAdjustedY(position.Y);
      // Returns the cell's own set, not a copy. It holds every item overlapping the cell, without
      // testing the point against each box.
      return m_Array[(y * m_NbX) + x];
    }
    //==========
    public IEnumerable<T> Select(TBoundingBox2D boundingBox)
    {
      int minX = this.GetAdjustedX(boundingBox.Min.X);
      int maxX = this.GetAdjustedX(boundingBox.Max.X);
      int minY = this.GetAdjustedY(boundingBox.Min.Y);
      int maxY = this.GetAdjustedY(boundingBox.Max.Y);
      // Lazy iterator: cells are read only when the caller enumerates, so grid changes made before
      // then show up in the results.
      TSet<T> alreadyReturnedElements = new TSet<T>();
      for (int x = minX; x <= maxX; x++)
      {
        for (int y = minY; y <= maxY; y++)
        {
          foreach (T element in m_Array[(y * m_NbX) + x])
          {
            if (!alreadyReturnedElements.Contains(element))
            {
              TBoundingBox2D elementBoundingBox = m_Dico[element];
              if (boundingBox.Intersect(elementBoundingBox))
              {
                alreadyReturnedElements.Add(element);
                yield return element;
              }
            }
          }
        }
      }
    }
    //==========
    public TList<T> AllElementSnapshot()
    {
      TList<T> tResult = new TList<T>();
      tResult.AddRange(m_Dico.Keys);
      return tResult;
    }
    //==========
    public TBoundingBox2D GetBoundingBox()
    {
      TBoundingBox2D tBoundingBox = new TBoundingBox2D(TVector2D.Zero, new TVector2D(this.m_SizeX, this.m_SizeY));
      return tBoundingBox;
    }
    public void Pick(TVector2D position, ref TListStruct10<T> listToFill)
    {
      foreach (T t in this.Pick(position))
      {
        listToFill.Add(t);
      }
    }
  }
}
