/*
 * Same spatial index contract as IGIS, but built on the _F bounding box and vector types and
 * without the all-elements snapshot. Queries either return an IEnumerable or fill a TListStruct10
 * passed by ref.
 */
using System.Collections.Generic;
using Common.Geom;

namespace Common.Generic
{
    public interface IGIS_F<T>
    {
        void Clear();
        TBoundingBox2D_F Add(T t, TBoundingBox2D_F boundingBox);
        TBoundingBox2D_F Move(T t, TBoundingBox2D_F newBoundingBox);
        bool Contains(T t);
        void Remove(T t);
        void Select(TBoundingBox2D_F boundingBox, ref TListStruct10<T> listToFill);
        IEnumerable<T> Select(TBoundingBox2D_F boundingBox);
        IEnumerable<T> Pick(TVector2D_F position);
        void Pick(TVector2D_F position, ref TListStruct10<T> listToFill);
        TBoundingBox2D_F GetBoundingBox();
        int Count { get; }
    }
}
