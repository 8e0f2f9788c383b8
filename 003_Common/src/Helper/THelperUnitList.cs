/*
 * Unit-specific helpers. Most methods forward to THelperUniqueIdList with T fixed to TUnit; the
 * rest search, average or classify unit lists. Ids go out as text or binary and come back through
 * a dictionary from Id to unit. Unknown Ids are skipped, so a round trip can shrink a list when
 * units are no longer in the dictionary.
 */
using System.Collections.Generic;
using Common.Generic;
using Common.Geom;
using Common.Interface;
using Common.Unit;

namespace Common.Helper
{
    public class THelperUnitList
    {
        /// <summary>
        /// Returns the first unit in list order whose UnitType equals the given one under ==.
        /// Returns null when none matches or the list is empty.
        /// </summary>
        public static TUnit FindFirstUnitOfUnitType_IFP(TKillableList<TUnit> unitList, TUnitType unitType)
        {
            for (int i = 0; i < unitList.Count; i++)
            {
                TUnit unitInList = unitList[i];
                if (unitInList.UnitType == unitType)
                {
                    return unitInList;
                }
            }
            return null;
        }
        
        public static string GetIdListAsString(TKillableList<TUnit> unitList)
        {
            return THelperUniqueIdList.GetIdListAsString<TUnit>(unitList);
        }

        public static string GetIdListAsString(TList<TUnit> unitList)
        {
            return THelperUniqueIdList.GetIdListAsString<TUnit>(unitList);
        }

        /// <summary>
        /// Null stays null and an empty list gives a zero-length array; GetUnitListFromBinary is
        /// the reverse.
        /// </summary>
        public static byte[] GetIdListAsBinary(TList<TUnit> unitList)
        {
            return THelperUniqueIdList.GetIdListAsBinary<TUnit>(unitList);
        }

        /// <summary>
        /// Inverse of GetIdListAsBinary
        /// </summary>
        public static TList<TUnit> GetUnitListFromBinary(byte[] idListBinary, TDictionary <int, TUnit> unitDico)
        {
            TList<TUnit> uniqueList = THelperUniqueIdList.GetIdListFromBinary<TUnit>(idListBinary, unitDico);
            return uniqueList;
        }

        /// <summary>
        /// Inverse of GetIdListAsString
        /// </summary>
        public static TKillableList<TUnit> GetUnitKillableListFromIdList(string idListAsString, TDictionary<int, TUnit> unitDico)
        {
            // A null parse result is passed on as null. Any other parse result, even an empty one,
            // gives a new list.
            TList<int> intList = THelperIntList.ConvertToIntList(idListAsString);
            if (intList == null)
            {
                return null;
            }
            TKillableList<TUnit> result = new TKillableList<TUnit>();
            foreach (int idUnit in intList)
            {
                TUnit unitFound;
                // Unknown Ids are dropped silently, so the result holds the found units in the
                // string's order.
                bool ok = unitDico.TryGetValue(idUnit, out unitFound);
                if (ok)
                {
                    result.Add(unitFound);
                }
            }
            return result;
        }

        /// <summary>
        /// Inverse of GetIdListAsString
        /// </summary>
        public static TList<TUnit> GetUnitListFromIdList(string idListAsString, TDictionary<int, TUnit> unitDico)
        {
            // Same parsing and lookup as GetUnitKillableListFromIdList, collected into a TList.
            TList<int> intList = THelperIntList.ConvertToIntList(idListAsString);
            if (intList == null)
            {
                return null;
            }
            TList<TUnit> result = new TList<TUnit> ();
            foreach (int idUnit in intList)
            {
                TUnit unitFound;
                bool ok = unitDico.TryGetValue(idUnit, out unitFound);
                if (ok)
                {
                    result.Add(unitFound);
                }
            }
            return result;
        }

        /// <summary>
        /// In ordered mode this overload compares units by reference rather than by Id.
        /// </summary>
        public static bool AreListEqual(TList<TUnit> unitList1, TKillableList<TUnit> unitList2, bool orderIsImportant, bool doesEmptyEqualsNull, THelperUniqueIdListOptimData<TUnit> helperUniqueIdListOptimDataOrNull)
        {
            return THelperUniqueIdList.AreListEqual<TUnit>(unitList1, unitList2, orderIsImportant, doesEmptyEqualsNull, helperUniqueIdListOptimDataOrNull);
        }

        /// <summary>
        /// Compares by Id whether or not order matters.
        /// </summary>
        public static bool AreListEqual(TList<TUnit> unitList1, TList<TUnit> unitList2, bool orderIsImportant, bool doesEmptyEqualsNull, THelperUniqueIdListOptimData<TUnit> helperUniqueIdListOptimDataOrNull)
        {
            return THelperUniqueIdList.AreListEqual<TUnit>(unitList1, unitList2, orderIsImportant, doesEmptyEqualsNull, helperUniqueIdListOptimDataOrNull);
        }

        /// <summary>
        /// Ordered mode compares by reference; unordered mode compares by sorted Ids.
        /// </summary>
        public static bool AreListEqual(TKillableList<TUnit> unitList1, TKillableList<TUnit> unitList2, bool orderIsImportant, bool doesEmptyEqualsNull, THelperUniqueIdListOptimData<TUnit> helperUniqueIdListOptimDataOrNull)
        {
            return THelperUniqueIdList.AreListEqual<TUnit>(unitList1, unitList2, orderIsImportant, doesEmptyEqualsNull, helperUniqueIdListOptimDataOrNull);
        }

        /// <summary>
        /// Arithmetic mean of unit positions: units at (0,0) and (4,2) give (2,1). The list needs
        /// at least one unit, since the sum is scaled by 1/Count.
        /// </summary>
        public static TVector2D GetCenter(TList<TUnit> unitList)
        {
            TVector2D acc = TVector2D.Zero;
            for (int i = 0; i < unitList.Count; i++)
            {
                TUnit unit = unitList[i];
                acc = acc.Add(unit.Position2D);
            }
            acc = acc.Multiply(1 / (double)unitList.Count);
            return acc;
        }

        /// <summary>
        /// Same mean as the TList overload.
        /// </summary>
        public static TVector2D GetCenter(TKillableList<TUnit> unitList)
        {
            TVector2D acc = TVector2D.Zero;
            for (int i = 0; i < unitList.Count; i++)
            {
                TUnit unit = unitList[i];
                acc = acc.Add(unit.Position2D);
            }
            acc = acc.Multiply(1 / (double)unitList.Count);
            return acc;
        }

        /// <summary>
        /// Remembers the first UnitType seen and returns false at the first unit whose type differs
        /// under !=. An empty list or a single unit gives true.
        /// </summary>
        public static bool HasOnlyOneUnitType(TList<TUnit> unitList)
        {
            TUnitType unitType = null;
            for (int i = 0; i < unitList.Count; i++)
            {
                TUnit unit = unitList[i];
                if (unitType == null)
                {
                    unitType = unit.UnitType;
                }
                else if (unitType != unit.UnitType)
                {
                    return false;
                }
            }
            return true;
        }


        private static IComparer<TUnit> m_ComparerUnitById = new TComparerByUniqueId<TUnit>();
    }
}
