/*
 * Each accessor looks a property type up in the ODX database singleton by its path name, finds the
 * matching property on the unit, and casts it to the concrete property class to read or write its
 * value. Every accessor goes through FindProperty, so each call repeats both the database and the
 * unit lookups; the out overloads also hand back the property type found. The named accessor must
 * match the property's class, since a failed as cast gives null and the following member access
 * then throws.
 */
using Common.Base;
using Common.Generic;
using Common.Geom;
using Common.ODX;
using Common.Unit;

namespace Common.Helper
{
    /// <summary>
    /// Base of the property helpers: reads and writes the property of a unit named by the ODX path
    /// of its property type. The getters expect the unit to have the property.
    /// </summary>
    public class THelperProperty
    {
        /// <summary>
        /// False when the ODX database has no such property type or the unit type does not list it.
        /// </summary>
        public static bool DoesPropertyExists(TUnit unit, TString propertyName)
        {
            // Checks the type first, so FindProperty_IFP is only asked with a property type that
            // exists; the && stops at a missing type.
            TPropertyType propertyType = TODX.GetSingleton().ODXDatabase.GetObject_IFP(propertyName) as TPropertyType;
            return propertyType != null && unit.FindProperty_IFP(propertyType) != null;
        }

        protected static TProperty FindProperty<T>(TUnit unit, TString propertyName, out T propertyType) where T : TPropertyType
        {
            // GetObject<T> hands the property type back already typed as T, e.g. TPropertyTypeInt
            // for the int accessors.
            propertyType = TODX.GetSingleton().ODXDatabase.GetObject<T>(propertyName);
            return unit.FindProperty(propertyType);
        }

        protected static TProperty FindProperty(TUnit unit, TString propertyName)
        {
            TPropertyType propertyType;
            return FindProperty(unit, propertyName, out propertyType);
        }

        /// <summary>
        /// Position of the property in the unit's property list, as the set-property commands carry it.
        /// </summary>
        public static int GetPropertyIndice(TUnit unit, TString propertyName)
        {
            // Finds the property again by name, then searches the list for that same object.
            return unit.PropertyList.IndexOf(FindProperty(unit, propertyName));
        }

        /// <summary>
        /// Killable that is killed at the next change of the property.
        /// </summary>
        public static TKillable GetChangedPropertyKillable(TUnit unit, TString propertyName)
        {
            // The unit must already have the property; the killable comes from the property
            // object, not from the unit.
            return FindProperty(unit, propertyName).WillBeKilledOnPropertyChanged;
        }

        public static int GetPropertyIntValue(TUnit unit, TString propertyName)
        {
            // Shorthand that drops the typed property type returned by the overload below.
            TPropertyTypeInt propertyType;
            return GetPropertyIntValue(unit, propertyName, out propertyType);
        }

        public static int GetPropertyIntValue(TUnit unit, TString propertyName, out TPropertyTypeInt propertyType)
        {
            return (FindProperty(unit, propertyName, out propertyType) as TPropertyInt).IntValue;
        }

        public static void SetPropertyIntValue(TUnit unit, TString propertyName, int value)
        {
            (FindProperty(unit, propertyName) as TPropertyInt).IntValue = value;
        }

        /// <summary>
        /// The bool, double, vector and string accessors follow the same pattern: look up by name,
        /// cast to the property class, then read or write.
        /// </summary>
        public static bool GetPropertyBoolValue(TUnit unit, TString propertyName)
        {
            return (FindProperty(unit, propertyName) as TPropertyBool).BoolValue;
        }

        public static void SetPropertyBoolValue(TUnit unit, TString propertyName, bool value)
        {
            (FindProperty(unit, propertyName) as TPropertyBool).BoolValue = value;
        }

        public static double GetPropertyDoubleValue(TUnit unit, TString propertyName)
        {
            return (FindProperty(unit, propertyName) as TPropertyDouble).DoubleValue;
        }

        public static void SetPropertyDoubleValue(TUnit unit, TString propertyName, double value)
        {
            (FindProperty(unit, propertyName) as TPropertyDouble).DoubleValue = value;
        }

        public static TVector2D GetPropertyVector2DValue(TUnit unit, TString propertyName)
        {
            return (FindProperty(unit, propertyName) as TPropertyVector2D).Vector2DValue;
        }

        public static void SetPropertyVector2DValue(TUnit unit, TString propertyName, TVector2D value)
        {
            (FindProperty(unit, propertyName) as TPropertyVector2D).Vector2DValue = value;
        }

        public static string GetPropertyStringValue(TUnit unit, TString propertyName)
        {
            TPropertyType propertyType;
            return GetPropertyStringValue(unit, propertyName, out propertyType);
        }

        public static string GetPropertyStringValue(TUnit unit, TString propertyName, out TPropertyType propertyType)
        {
            // The property type comes back as the base TPropertyType, unlike the int overload's
            // TPropertyTypeInt.
            return (FindProperty(unit, propertyName, out propertyType) as TPropertyString).StringValue;
        }

        public static void SetPropertyStringValue(TUnit unit, TString propertyName, string value)
        {
            (FindProperty(unit, propertyName) as TPropertyString).StringValue = value;
        }

        /// <summary>
        /// Null when the stored object is not a T.
        /// </summary>
        public static T GetPropertyObjectValue<T>(TUnit unit, TString propertyName, out TPropertyType propertyType) where T : TSuper
        {
            // Two as casts: a property that is not a TPropertyObject throws on ObjectValue, while
            // a stored object of the wrong type just gives null.
            return (FindProperty(unit, propertyName, out propertyType) as TPropertyObject).ObjectValue as T;
        }

        public static void SetPropertyObjectValue(TUnit unit, TString propertyName, TSuper value)
        {
            (FindProperty(unit, propertyName) as TPropertyObject).ObjectValue = value;
        }

        public static TList<int> GetPropertyIntListValue(TUnit unit, TString propertyName, out int version, out TPropertyType propertyType)
        {
            // Version and list come from the same property, and SetPropertyIntListValue takes such
            // a pair back through SetIntList.
            TPropertyIntList property = FindProperty(unit, propertyName, out propertyType) as TPropertyIntList;
            version = property.Version;
            return property.IntList;
        }

        public static void SetPropertyIntListValue(TUnit unit, TString propertyName, TList<int> list, int version)
        {
            (FindProperty(unit, propertyName) as TPropertyIntList).SetIntList(list, version);
        }
    }
}
