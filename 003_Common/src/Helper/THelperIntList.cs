/*
 * Converts int lists to and from comma-separated text and a binary form, and compares two lists
 * with or without regard to order. Each converter maps null to null and empty to empty, so both
 * pairs round-trip those cases. The binary pair borrows a TODXFastSerializer from a cache bound to
 * the TODX singleton and hands it back after use, so writer and reader share one int encoding.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using Common.Generic;
using Common.ODX;

#endregion



namespace Common.Helper
{    
    public class THelperIntList
    {
        public static string ConvertToString(TList<int> list)
        {
            if (list == null)
                return null;
            StringBuilder result = new StringBuilder();
            foreach (int a in list)
            {
                // Separators go only between items: [1,2,3] gives "1,2,3", and an empty list gives
                // an empty string.
                if (result.Length > 0)
                    result.Append(",");
                result.Append(a);
            }
            return result.ToString();
        }

        public static TList<int> ConvertToIntList(string str)
        {
            if (str == null)
                return null;
            if (str == "")
                return new TList<int>();
            TList<int> intList = new TList<int>();
            // Each piece is parsed with Convert.ToInt32, which accepts surrounding whitespace but
            // throws FormatException for a non-numeric or empty piece, as in "1,,2".
            string[] values = str.Split(new char[] { ',' });
            int value;
            foreach (string a in values)
            {
                value = Convert.ToInt32(a);
                intList.Add(value);
            }
            return intList;
        }

        public static bool AreListEqual(TList<int> intList1, TList<int> intList2, bool orderIsImportant)
        {
            if (intList1 == null && intList2 == null)
                return true;
            if (intList1 == null || intList2 == null)
                return false;
            if (intList1.Count != intList2.Count)
                return false;
            if (orderIsImportant)
            {
                for (int i = 0; i < intList1.Count; i++)
                {
                    if (intList1[i] != intList2[i])
                        return false;
                }
            }
            else
            {
                // Sorting copies leaves the callers' lists untouched and compares them as
                // multisets: [1,2,2] equals [2,1,2] but not [1,1,2].
                TList<int> list1 = new TList<int>(intList1.Count);
                list1.AddRange(intList1);
                TList<int> list2 = new TList<int>(intList2.Count);
                list2.AddRange(intList2);
                list1.Sort();
                list2.Sort();
                for (int i = 0; i < list1.Count; i++)
                {
                    if (list1[i] != list2[i])
                        return false;
                }
            }
            return true;
        }

        public static byte[] GetIntListAsBinary(TList<int> intList)
        {
            if (intList == null)
                return null;
            // An empty list becomes a zero-length array, which GetIntListFromBinary reads back as
            // an empty list.
            if (intList.Count == 0)
                return TSuper.AllocByteArray(0);
            using (MemoryStream ms = new MemoryStream(50))
            {
                TODXFastSerializer fastSerializer = TODXFastSerializer.CreateOrGetFromCache(TODX.GetSingleton());
                for (int i = 0; i < intList.Count; i++)
                {
                    fastSerializer.SerializeInt(intList[i], ms);
                }
                // The serializer goes back to the cache once writing is done.
                TODXFastSerializer.AddToCache(fastSerializer);
                return ms.ToArray();
            }
        }

        public static TList<int> GetIntListFromBinary(byte[] intListBinary)
        {
            if (intListBinary == null)
                return null;
            if (intListBinary.Length == 0)
                return new TList<int>();
            TList<int> intList = new TList<int>();
            TODXFastSerializer fastSerializer = TODXFastSerializer.CreateOrGetFromCache(TODX.GetSingleton());
            using (MemoryStream ms = new MemoryStream(intListBinary))
            {
                // Ints are read back-to-back until the stream ends; the array carries no count, so
                // it must hold only serialized ints.
                while (ms.Position != ms.Length)
                {
                    int nextIndex = fastSerializer.DeserializeInt(ms);
                    intList.Add(nextIndex);
                }
            }
            TODXFastSerializer.AddToCache(fastSerializer);
            return intList;
        }
    }
}
