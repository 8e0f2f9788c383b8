/*
 * Utilities for lists of objects identified by an integer Id: duplicate detection, conversion to
 * text or compact binary and back, and list equality by Id. THelperUniqueIdListOptimData holds two
 * scratch lists and an Id comparer. The order-insensitive branch of AreListEqual fills, sorts and
 * clears them, so one instance can be reused across many comparisons. The binary form is a plain
 * run of serialized ints, and GetIdListFromBinary rebuilds the list by looking up each Id in a
 * dictionary.
 */
using System.Collections.Generic;
using System.IO;
using Common.Generic;
using Common.Interface;
using Common.ODX;

namespace Common.Helper
{
    /// <summary>
    /// Scratch space for AreListEqual. It must be empty when passed in, because the lists are
    /// appended to rather than replaced. AreListEqual clears it before each return that follows
    /// filling it. One instance cannot serve two comparisons at the same time.
    /// </summary>
    public class THelperUniqueIdListOptimData<T> : TSuper
        where T : IUniqueId
    {
        public readonly TList<T> List1;
        public readonly TList<T> List2;
        public readonly IComparer<T> Comparer;

        public THelperUniqueIdListOptimData()
        {
            List1 = new TList<T>();
            List2 = new TList<T>();
            Comparer = new TComparerByUniqueId<T>();
        }

        public void Clear()
        {
            List1.Clear();
            List2.Clear();
        }

        /// <summary>
        /// True when both scratch lists are empty, the state AreListEqual expects on entry and
        /// leaves behind.
        /// </summary>
        public bool IsEmpty()
        {
            int sum = List1.Count + List2.Count;
            return sum == 0;
        }
    }

    public class THelperUniqueIdList
    {
        /// <summary>
        /// Counts distinct Ids with a set: Ids 3, 5, 3 give a set of 2 against 3 elements, so the
        /// result is false. A null list returns true, and so does an empty one.
        /// </summary>
        public static bool HasOnlyUniqueElements<T>(IList<T> uniqueIdList)
            where T : IUniqueId
        {
            if (uniqueIdList == null)
            {
                return true;
            }
            TSet<int> set = new TSet<int>();
            foreach (T unique in uniqueIdList)
            {
                set.Add(unique.Id);
            }
            return set.Count == uniqueIdList.Count;
        }

        /// <summary>
        /// Null stays null. The text is whatever THelperIntList.ConvertToString produces;
        /// THelperIntList.ConvertToIntList parses it back in THelperUnitList.
        /// </summary>
        public static string GetIdListAsString<T>(TList<T> uniqueIdList)
            where T : IUniqueId
        {
            if (uniqueIdList == null)
            {
                return null;
            }
            TList<int> idList = new TList<int>(uniqueIdList.Count);
            foreach (T unique in uniqueIdList)
            {
                idList.Add(unique.Id);
            }
            string idListAsString = THelperIntList.ConvertToString(idList);
            return idListAsString;
        }


        public static string GetIdListAsString<T>(TKillableList<T> uniqueIdList)
            where T : TKillable, IUniqueId
        {
            if (uniqueIdList == null)
            {
                return null;
            }
            TList<int> idList = new TList<int>(uniqueIdList.Count);
            foreach (T unique in uniqueIdList)
            {
                idList.Add(unique.Id);
            }
            string idListAsString = THelperIntList.ConvertToString(idList);
            return idListAsString;
        }


        /// <summary>
        /// Checks run in this order. With doesEmptyEqualsNull, an empty list counts as null; two
        /// nulls are equal, one null is not, and different counts differ. If orderIsImportant, Ids
        /// are compared index by index. Otherwise both lists are copied into the scratch data,
        /// sorted by Id and compared pairwise, which is a multiset test: [7,3,3] equals [3,7,3],
        /// but [3,3,7] does not equal [3,7,7]. When no scratch data is passed, a temporary instance
        /// is allocated.
        /// </summary>
        public static bool AreListEqual<T>(TList<T> uniqueIdList1, TList<T> uniqueIdList2, bool orderIsImportant, bool doesEmptyEqualsNull, THelperUniqueIdListOptimData<T> helperUniqueIdListOptimDataOrNull)
            where T : IUniqueId
        {
            if (doesEmptyEqualsNull)
            {
                if (uniqueIdList1 != null && uniqueIdList1.Count == 0)
                {
                    uniqueIdList1 = null;
                }
                if (uniqueIdList2 != null  && uniqueIdList2.Count == 0)
                {
                    uniqueIdList2 = null;
                }
            }
            if (uniqueIdList1 == null && uniqueIdList2 == null)
            {
                return true;
            }
            if ((uniqueIdList1 == null && uniqueIdList2 != null) || (uniqueIdList1 != null && uniqueIdList2 == null))
            {
                return false;
            }
            if (uniqueIdList1.Count != uniqueIdList2.Count)
            {
                return false;
            }
            if (orderIsImportant)
            {
                for (int i = 0; i < uniqueIdList1.Count; i++)
                {
                    T unique1 = uniqueIdList1[i];
                    if (unique1.Id != uniqueIdList2[i].Id)
                    {
                        return false;
                    }
                }
                return true;
            }
            if (helperUniqueIdListOptimDataOrNull == null)
            {
                helperUniqueIdListOptimDataOrNull = new THelperUniqueIdListOptimData<T>();
            }
            helperUniqueIdListOptimDataOrNull.List1.AddRange(uniqueIdList1);
            helperUniqueIdListOptimDataOrNull.List2.AddRange(uniqueIdList2);
            helperUniqueIdListOptimDataOrNull.List1.Sort(helperUniqueIdListOptimDataOrNull.Comparer);
            helperUniqueIdListOptimDataOrNull.List2.Sort(helperUniqueIdListOptimDataOrNull.Comparer);
            for (int i = 0; i < helperUniqueIdListOptimDataOrNull.List1.Count; i++)
            {
                T unique1 = helperUniqueIdListOptimDataOrNull.List1[i];
                if (unique1.Id != helperUniqueIdListOptimDataOrNull.List2[i].Id)
                {
                    helperUniqueIdListOptimDataOrNull.Clear();
                    return false;
                }
            }
            helperUniqueIdListOptimDataOrNull.Clear();
            return true;
        }


        /// <summary>
        /// Same steps as the TList pair overload, except that the ordered branch compares
        /// references, not Ids. Two distinct objects sharing an Id are unequal when order matters
        /// but equal when it does not.
        /// </summary>
        public static bool AreListEqual<T>(Common.Generic.TList<T> uniqueIdList1, TKillableList<T> uniqueIdList2, bool orderIsImportant, bool doesEmptyEqualsNull, THelperUniqueIdListOptimData<T> helperUniqueIdListOptimDataOrNull)
            where T : TKillable, IUniqueId
        {
            if (doesEmptyEqualsNull)
            {
                if (uniqueIdList1 != null && uniqueIdList1.Count == 0)
                {
                    uniqueIdList1 = null;
                }
                if (uniqueIdList2 != null && uniqueIdList2.Count == 0)
                {
                    uniqueIdList2 = null;
                }
            }
            if (uniqueIdList1 == null && uniqueIdList2 == null)
            {
                return true;
            }
            if ((uniqueIdList1 == null && uniqueIdList2 != null) || (uniqueIdList1 != null && uniqueIdList2 == null))
            {
                return false;
            }
            if (uniqueIdList1.Count != uniqueIdList2.Count)
            {
                return false;
            }
            if (orderIsImportant)
            {
                for (int i = 0; i < uniqueIdList1.Count; i++)
                {
                    
                    if (!object.ReferenceEquals(uniqueIdList1[i], uniqueIdList2[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
            if (helperUniqueIdListOptimDataOrNull == null)
            {
                helperUniqueIdListOptimDataOrNull = new THelperUniqueIdListOptimData<T>();
            }
            helperUniqueIdListOptimDataOrNull.List1.AddRange(uniqueIdList1);
            helperUniqueIdListOptimDataOrNull.List2.AddRange(uniqueIdList2);
            helperUniqueIdListOptimDataOrNull.List1.Sort(helperUniqueIdListOptimDataOrNull.Comparer);
            helperUniqueIdListOptimDataOrNull.List2.Sort(helperUniqueIdListOptimDataOrNull.Comparer);
            for (int i = 0; i < helperUniqueIdListOptimDataOrNull.List1.Count; i++)
            {
                T unique1 = helperUniqueIdListOptimDataOrNull.List1[i];
                int a  = unique1.Id;
                T unique2 = helperUniqueIdListOptimDataOrNull.List2[i];
                int b = unique2.Id;
                if (a != b)
                {
                    helperUniqueIdListOptimDataOrNull.Clear();
                    return false;
                }
            }
            helperUniqueIdListOptimDataOrNull.Clear();
            return true;
        }


        /// <summary>
        /// Same as the mixed overload: ordered comparison is by reference, unordered comparison is
        /// by sorted Ids.
        /// </summary>
        public static bool AreListEqual<T>(TKillableList<T> uniqueIdList1, TKillableList<T> uniqueIdList2, bool orderIsImportant, bool doesEmptyEqualsNull, THelperUniqueIdListOptimData<T> helperUniqueIdListOptimDataOrNull)
            where T : TKillable, IUniqueId
        {
            if (doesEmptyEqualsNull)
            {
                if (uniqueIdList1 != null && uniqueIdList1.Count == 0)
                {
                    uniqueIdList1 = null;
                }
                if (uniqueIdList2 != null && uniqueIdList2.Count == 0)
                {
                    uniqueIdList2 = null;
                }
            }
            if (uniqueIdList1 == null && uniqueIdList2 == null)
            {
                return true;
            }
            if ((uniqueIdList1 == null && uniqueIdList2 != null) || (uniqueIdList1 != null && uniqueIdList2 == null))
            {
                return false;
            }
            if (uniqueIdList1.Count != uniqueIdList2.Count)
            {
                return false;
            }
            if (orderIsImportant)
            {
                for (int i = 0; i < uniqueIdList1.Count; i++)
                {

                    if (!object.ReferenceEquals(uniqueIdList1[i], uniqueIdList2[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
            if (helperUniqueIdListOptimDataOrNull == null)
            {
                helperUniqueIdListOptimDataOrNull = new THelperUniqueIdListOptimData<T>();
            }
            helperUniqueIdListOptimDataOrNull.List1.AddRange(uniqueIdList1);
            helperUniqueIdListOptimDataOrNull.List2.AddRange(uniqueIdList2);
            helperUniqueIdListOptimDataOrNull.List1.Sort(helperUniqueIdListOptimDataOrNull.Comparer);
            helperUniqueIdListOptimDataOrNull.List2.Sort(helperUniqueIdListOptimDataOrNull.Comparer);
            for (int i = 0; i < helperUniqueIdListOptimDataOrNull.List1.Count; i++)
            {
                T unique1 = helperUniqueIdListOptimDataOrNull.List1[i];
                int a = unique1.Id;
                T unique2 = helperUniqueIdListOptimDataOrNull.List2[i];
                int b = unique2.Id;
                if (a != b)
                {
                    helperUniqueIdListOptimDataOrNull.Clear();
                    return false;
                }
            }
            helperUniqueIdListOptimDataOrNull.Clear();
            return true;
        }


        /// <summary>
        /// Useful for serialization 
        /// </summary>
        public static byte[] GetIdListAsBinary<T>(TList<T> uniqueIdList)
            where T : TKillable, IUniqueId
        {
            // Null and empty stay distinct in binary form: null gives null and an empty list gives
            // a zero-length array. GetIdListFromBinary maps these back to null and an empty list.
            if (uniqueIdList == null)
            {
                return null;
            }
            if (uniqueIdList.Count == 0)
            {
                return TSuper.AllocByteArray(0);
            }
            byte[] buffer;
            using (MemoryStream memoryStream = new MemoryStream(50))
            {
                // The serializer is borrowed from a cache and handed back with AddToCache once
                // every Id is written.
                TODXFastSerializer fastSerializer = TODXFastSerializer.CreateOrGetFromCache(TODX.GetSingleton());
                foreach (T t in uniqueIdList)
                {
                    // Ids are written back to back with no count or separator, so the end of the
                    // buffer marks the end of the list.
                    fastSerializer.SerializeInt(t.Id, memoryStream);

                }
                TODXFastSerializer.AddToCache(fastSerializer);
                
                buffer = memoryStream.ToArray();
            }
            return buffer;
        }


        /// <summary>
        /// Inverse of GetIdListAsBinary
        /// </summary>
        public static TList<T> GetIdListFromBinary<T>(byte[] idListBinary, TDictionary<int, T> idDico)
            where T : TKillable, IUniqueId
        {
            if (idListBinary == null)
            {
                return null;
            }
            else if (idListBinary.Length == 0)
            {
                return new TList<T>();
            }

            TList<T> result = new TList<T>();
            TODXFastSerializer fastSerializer = TODXFastSerializer.CreateOrGetFromCache(TODX.GetSingleton());
            using (MemoryStream memoryStream = new MemoryStream(idListBinary))
            {
                // Reads Ids until the whole buffer is consumed.
                while (memoryStream.Position != memoryStream.Length)
                {
                    int id = fastSerializer.DeserializeInt(memoryStream);
                    T objectFound;
                    // Ids missing from idDico are skipped, so the result can be shorter than the
                    // serialized list. It keeps the order of the Ids that were found.
                    bool ok = idDico.TryGetValue(id, out objectFound);
                    if (ok)
                    {
                        result.Add(objectFound);
                    }

                }
            }
            TODXFastSerializer.AddToCache(fastSerializer);

            
            return result;
        }
    }
}
