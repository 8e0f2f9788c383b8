/*
 * Orders IUniqueId items by ascending integer Id, so Id 2 comes before Id 10.
 */
using System.Collections.Generic;

namespace Common.Interface
{
    public class TComparerByUniqueId<T> : TSuper, IComparer<T>
        where T : IUniqueId
    {
        public int Compare(T x, T y)
        {
            return x.Id.CompareTo(y.Id);
        }
    }
}
