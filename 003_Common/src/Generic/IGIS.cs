/*
 * Spatial index of items keyed by 2D bounding boxes: add, move, remove and test membership, and
 * query by box or by point, either as an IEnumerable or by filling a caller-supplied TListStruct10
 * passed by ref. It can also snapshot all elements and report its overall box and count.
 */
using System.Collections.Generic;
using Common.Geom;

namespace Common.Generic
{
    public interface IGIS<T>
    {
        void Clear();
        TBoundingBox2D Add(T t, TBoundingBox2D boundingBox);
        TBoundingBox2D Move(T t, TBoundingBox2D newBoundingBox);
        bool Contains(T t);
        void Remove(T t);
        void Select(TBoundingBox2D boundingBox, ref TListStruct10<T> listToFill);
        IEnumerable<T> Select(TBoundingBox2D boundingBox);
        IEnumerable<T> Pick(TVector2D position);
        void Pick(TVector2D position, ref TListStruct10<T> listToFill);
        TList<T> AllElementSnapshot();
        TBoundingBox2D GetBoundingBox();
        int Count { get; }
    }
}
