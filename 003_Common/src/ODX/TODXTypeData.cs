/*
 * Builds and holds reflection metadata for one ODX object type, then uses it to validate, clone,
 * compare and collect dependency ids of that type's instances. The constructor scans the type
 * once. It assigns a sequential type id, reads the ODXDoc name and tip, and gathers constraint
 * methods. It keeps the public ODX-marked fields in a fixed order, with emitted getter/setter
 * delegates for int, bool, double and TVector2D fields keyed by position, and capacity
 * constructors and Add methods for TList fields. CheckConstraintIsOk, Clone,
 * CloneAndReplaceNamedObjects, AreClones and GetDependencies then walk that field array, recursing
 * into nested objects and list items through a TODX instance or its singleton. Type ids come from
 * one static counter shared by every instance.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Reflection.Emit;
using Common.Generic;
using Common.World;
using Common.Helper;
using Common.Geom;
using Common.Base;
using Common.Unit;
using Common.CommandBase;

namespace Common.ODX
{
    /// <summary>
    /// One instance describes one reflected type. The per-field tables below are keyed either by a
    /// field's position in m_FieldInfoArray or by its FieldInfo, so they only line up while that
    /// array keeps the order the constructor gave it.
    /// </summary>
    public class TODXTypeData : TSuper
    {
        /// <summary>
        /// Shared by all instances: each constructor takes the current value as its type id and
        /// then advances it, so ids follow construction order starting at 1 unless SetNextTypeId
        /// moves the counter.
        /// </summary>
        public static int m_NextTypeId = 1;

        /// <summary>
        /// Overwrites the shared counter, so the next constructed type data gets exactly this id;
        /// for example, calling it with 10 makes the next two ids 10 and 11.
        /// </summary>
        internal static void SetNextTypeId(int id)
        {
            m_NextTypeId = id;
        }

        /// <summary>
        /// The described type; also the type whose name is compared against TList element names to
        /// detect self-referencing lists.
        /// </summary>
        private Type m_Type;
        private int m_TypeId;
        private bool m_IsCommon;
        /// <summary>
        /// Parameterless constructor of the type, null when it has none; CreateObject falls back to
        /// it only when no factory was given.
        /// </summary>
        private ConstructorInfo m_ConstructorInfo;
        /// <summary>
        /// When set, this delegate is used instead of m_ConstructorInfo for every instance
        /// creation, both in the constructor and in CreateObject.
        /// </summary>
        private Func<TSuper> m_FactoryOrNull;

        // Represents the list of properties you can get/set
        private FieldInfo[] m_FieldInfoArray;

        /// <summary>
        /// Public methods carrying ODXConstraintMethodAttribute, in reflection order; stays null
        /// when there are none, and IsConstrained treats a non-null list as enough to be
        /// constrained.
        /// </summary>
        private TList<MethodInfo> m_ConstraintMethodList;

        /// <summary>
        /// Name of the field => Constraint (can be null)
        /// </summary>
        private TDictionary<TString, ODXConstraintAttribute> m_DicoConstraint;

        /// <summary>
        /// Field info of the list => Type of the generic argument
        /// </summary>
        private TDictionaryLight<FieldInfo, TODXTypeData> m_DicoFieldGenericListType;

        /// <summary>
        /// Field info of the list => constructor of the generic argument
        /// </summary>
        private TDictionaryLight<FieldInfo, ConstructorInfo> m_DicoFieldGenericListConstructor;

        /// <summary>
        /// Field info of the list => add(TSuper) method of the list (may be TList<Unit> or TList<int>)
        /// </summary>
        private TDictionaryLight<FieldInfo, MethodInfo> m_DicoFieldGenericListAdd;

        /// <summary>
        /// Field index => Getter/setter in case type is 'int'
        /// </summary>
        private TDictionaryLight<int, TODXTypeDataGetterSetter<int>> m_DicoGetterSetterInt;

        /// <summary>
        /// Field index => Getter/Setter in case type is 'bool'
        /// </summary>
        private TDictionaryLight<int, TODXTypeDataGetterSetter<bool>> m_DicoGetterSetterBool;

        /// <summary>
        /// Field index => Getter/Setter in case type is 'double'
        /// </summary>
        private TDictionaryLight<int, TODXTypeDataGetterSetter<double>> m_DicoGetterSetterDouble;

        /// <summary>
        /// Field index => Getter/Setter in case type is 'TVector2D'
        /// </summary>
        private TDictionaryLight<int, TODXTypeDataGetterSetter<TVector2D>> m_DicoGetterSetterVector2D;

        /// <summary>
        /// The reflected type given to the constructor, returned unchanged.
        /// </summary>
        public Type Type { get { return m_Type; } }
        public int TypeId { get { return m_TypeId; } }
        public bool IsCommon { get { return m_IsCommon; } }
        /// <summary>
        /// Positions in this array are the keys of the four getter/setter dictionaries and of the
        /// Clone loop counter; it stays null for abstract types because the constructor skips their
        /// scan.
        /// </summary>
        public FieldInfo[] FieldInfoArray { get { return m_FieldInfoArray; } }
        public TDictionary<TString, ODXConstraintAttribute> DicoConstraint { get { return m_DicoConstraint; } }
        /// <summary>
        /// Each of these four dictionaries stays null until the constructor meets a field of that
        /// exact type, so a lookup is valid only for an index whose field has that type.
        /// </summary>
        public TDictionaryLight<int, TODXTypeDataGetterSetter<int>> DicoGetterSetterInt { get { return m_DicoGetterSetterInt; } }
        public TDictionaryLight<int, TODXTypeDataGetterSetter<bool>> DicoGetterSetterBool { get { return m_DicoGetterSetterBool; } }
        public TDictionaryLight<int, TODXTypeDataGetterSetter<double>> DicoGetterSetterDouble { get { return m_DicoGetterSetterDouble; } }
        public TDictionaryLight<int, TODXTypeDataGetterSetter<TVector2D>> DicoGetterSetterVector2D { get { return m_DicoGetterSetterVector2D; } }

        /// <summary>
        /// Defaults to the type's own name and is replaced by ODXDoc's Name when that attribute is
        /// present; stays null for abstract types.
        /// </summary>
        public readonly string Name;
        /// <summary>
        /// Only set from ODXDoc, so it is null for types without that attribute and for abstract
        /// types.
        /// </summary>
        public readonly string Tip;

        /// <summary>
        /// Returns null both when the type has no constraint at all (dictionary never created) and
        /// when this particular field name has none; matching is on the exact name stored from
        /// FieldInfo.Name.
        /// </summary>
        public ODXConstraintAttribute GetConstraint(string fieldInfoName)
        {
            if (m_DicoConstraint != null)
            {
                ODXConstraintAttribute constraint;

                if (m_DicoConstraint.TryGetValue(fieldInfoName, out constraint))
                    return constraint;
                else
                    return null;
            }
            else
                return null;
        }

        /// <summary>
        /// True at once if any constraint method exists; otherwise true only when every ODX field
        /// has a constraint. Example: fields A (constrained) and B (not) return false at B; a type
        /// with zero ODX fields returns true.
        /// </summary>
        public bool IsConstrained()
        {
            if (m_ConstraintMethodList != null)
                return true;

            foreach (FieldInfo fieldInfo in m_FieldInfoArray)
            {
                ODXConstraintAttribute constraint = GetConstraint(fieldInfo.Name);
                if (constraint == null)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Linear search by exact name, returning the position that also keys the getter/setter
        /// dictionaries, or -1 when no ODX field has that name.
        /// </summary>
        internal int GetFieldId(string name)
        {
            for (int i = 0; i < m_FieldInfoArray.Length; i++)
                if (m_FieldInfoArray[i].Name == name)
                    return i;
            return -1;
        }

        /// <summary>
        /// No bounds check of its own: an id outside 0 to Length-1 throws IndexOutOfRangeException
        /// from the array access.
        /// </summary>
        internal string GetFieldName(int id)
        {
            return m_FieldInfoArray[id].Name;
        }

        /// <summary>
        /// Same search as GetFieldId but returns the FieldInfo itself, or null when no ODX field
        /// matches.
        /// </summary>
        internal FieldInfo GetFieldInfo_IFP(string name)
        {
            foreach (FieldInfo fieldInfo in m_FieldInfoArray)
                if (fieldInfo.Name == name)
                    return fieldInfo;
            return null;
        }

        /// <summary>
        /// Walks the array with its own counter and yields the same index as GetFieldId, or -1 when
        /// absent.
        /// </summary>
        internal int GetFieldInfoIndice_IFP(string name)
        {
            int i = 0;
            foreach (FieldInfo fieldInfo in m_FieldInfoArray)
            {
                if (fieldInfo.Name == name)
                    return i;
                i++;
            }
            return -1;
        }

        /// <summary>
        /// Return the type of a list.
        /// </summary>
        public Type GetGenericTypeOfList(FieldInfo fieldInfo)
        {
            // Expects fieldInfo to be a TList field recorded by the constructor. The null entry
            // stored for TList<Int32> fields is reported as typeof(int); every other entry gives
            // the element's type data's Type.
            TODXTypeData typeData = m_DicoFieldGenericListType[fieldInfo];
            if (typeData != null)
                return typeData.Type;
            else
                return typeof(int);
        }

        /// <summary>
        /// Create an instance of a TList<T>
        /// </summary>
        public object CreateGenericList(FieldInfo fieldInfo, int capacity)
        {
            // Calls the TList constructor taking an int, recorded by the constructor, so the
            // result is an empty list with room for capacity items; both clone methods pass the
            // source list's count.
            object list = m_DicoFieldGenericListConstructor[fieldInfo].Invoke(new object[] { capacity });
            return list;
        }

        internal MethodInfo GetGenericListAddMethod(FieldInfo fieldInfo)
        {
            // Returns the method found by the name "Add" on the list's field type when the type
            // data was built.
            return m_DicoFieldGenericListAdd[fieldInfo];
        }

        private void StaticCheckConstraint(Type type, FieldInfo fieldInfo, object constraint, Type constraintType)
        {
        }

        /// <summary>
        /// Scans the type once; the order of the steps matters. The id is taken first, then the doc
        /// attributes are read. An instance is then created through the factory or constructor, so
        /// a non-abstract type needs one of them. Fields are visited last, and each one's
        /// getter/setter key is fixed before it is appended to the field list.
        /// </summary>
        internal TODXTypeData(Type type, TODX odx, bool isCommon, Func<TSuper> factoryOrNull)
        {
            m_FactoryOrNull = factoryOrNull;
            m_Type = type;
            // Post-increment: with the counter at 5 this instance gets id 5 and leaves 6 for the
            // next one.
            m_TypeId = m_NextTypeId++;
            m_IsCommon = isCommon;
            // Null when the type has no public parameterless constructor; it is still looked up
            // for abstract types but not used for them.
            m_ConstructorInfo = m_Type.GetConstructor(Type.EmptyTypes);

            // Abstract types keep Name, Tip and m_FieldInfoArray at null, and any method that
            // enumerates m_FieldInfoArray then throws NullReferenceException, so those methods
            // need a concrete type.
            if (!m_Type.IsAbstract)
            {
                // Set default name and tip
                Name = type.Name;

                // If ODXDoc is found override default ones
                object[] typeAttributes = type.GetCustomAttributes(false);
                // GetCustomAttributes(false) leaves out inherited attributes, so only an ODXDoc
                // declared on this exact type is used; if several are read, the last one wins.
                foreach (object attribute in typeAttributes)
                {
                    if (attribute is ODXDocAttribute)
                    {
                        Name = (attribute as ODXDocAttribute).Name;
                        Tip = (attribute as ODXDocAttribute).Tip;
                    }
                }

                // Create an object of this type
                if (m_FactoryOrNull != null)
                    m_FactoryOrNull();
                else
                    m_ConstructorInfo.Invoke(Type.EmptyTypes);

                // Look for constraint methods
                foreach (MethodInfo methodInfo in type.GetMethods())
                {
                    // GetMethods returns public methods, inherited ones included, and the
                    // attribute lookup here also searches inherited declarations, so constraint
                    // methods of base classes are collected too.
                    object[] constraints = methodInfo.GetCustomAttributes(typeof(ODXConstraintMethodAttribute), true);
                    if (constraints.Length > 0)
                    {
                        if (m_ConstraintMethodList == null)
                            m_ConstraintMethodList = new TList<MethodInfo>();
                        m_ConstraintMethodList.Add(methodInfo);
                    }
                }

                // Collects all ODX properties names in this class
                TList<FieldInfo> list = new TList<FieldInfo>();
                {
                    // GetFields returns public fields only, inherited public ones included; the
                    // order returned here becomes the index order of m_FieldInfoArray.
                    FieldInfo[] fieldInfoArray = type.GetFields();
                    foreach (FieldInfo fieldInfo in fieldInfoArray)
                    {
                        // Both lookups search inherited attribute declarations; a field may carry
                        // several constraint attributes, all of which are returned here.
                        object[] attributes = fieldInfo.GetCustomAttributes(typeof(ODXAttribute), true);
                        object[] constraints = fieldInfo.GetCustomAttributes(typeof(ODXConstraintAttribute), true);

                        // A field counts as ODX when it carries ODXAttribute or
                        // ODXPropertyOrFieldAttribute; other public fields only contribute their
                        // constraints to m_DicoConstraint below.
                        if (attributes.Length > 0 || fieldInfo.IsDefined(typeof(ODXPropertyOrFieldAttribute), true))
                        {
                            // Getter/Setter optimization for objects of type 'int'
                            if (fieldInfo.FieldType == typeof(Int32))
                            {
                                if (m_DicoGetterSetterInt == null)
                                    m_DicoGetterSetterInt = new TDictionaryLight<int, TODXTypeDataGetterSetter<int>>();
                                // list.Count at this moment equals the index the field will
                                // receive when it is appended after this branch chain, so the
                                // dictionary key matches its array position; for example, the
                                // third ODX field gets key 2. The delegates are typed on TSuper so
                                // callers pass any instance through the base type.
                                m_DicoGetterSetterInt[list.Count] = new TODXTypeDataGetterSetter<int>(MakeGetter<TSuper, int>(fieldInfo), MakeSetter<TSuper, int>(fieldInfo));
                                foreach (object constraint in constraints)
                                    StaticCheckConstraint(m_Type, fieldInfo, constraint, typeof(ODXConstraintIntAttribute));
                            }
                            // Int64 checking
                            else if (fieldInfo.FieldType == typeof(Int64))
                            {
                                foreach (object constraint in constraints)
                                    StaticCheckConstraint(m_Type, fieldInfo, constraint, typeof(ODXConstraintInt64Attribute));
                            }
                            // Getter/Setter optimization for objects of type 'double'
                            else if (fieldInfo.FieldType == typeof(double))
                            {
                                if (m_DicoGetterSetterDouble == null)
                                    m_DicoGetterSetterDouble = new TDictionaryLight<int, TODXTypeDataGetterSetter<double>>();
                                // Same index rule as for int fields: the key is the field's future
                                // position in m_FieldInfoArray.
                                m_DicoGetterSetterDouble[list.Count] = new TODXTypeDataGetterSetter<double>(MakeGetter<TSuper, double>(fieldInfo), MakeSetter<TSuper, double>(fieldInfo));
                                foreach (object constraint in constraints)
                                    StaticCheckConstraint(m_Type, fieldInfo, constraint, typeof(ODXConstraintDoubleAttribute));
                            }
                            // Getter/Setter optimization for objects of type 'bool'
                            else if (fieldInfo.FieldType == typeof(bool))
                            {
                                if (m_DicoGetterSetterBool == null)
                                    m_DicoGetterSetterBool = new TDictionaryLight<int, TODXTypeDataGetterSetter<bool>>();
                                // Same index rule as for int fields; bool values read through the
                                // delegate avoid boxing.
                                m_DicoGetterSetterBool[list.Count] = new TODXTypeDataGetterSetter<bool>(MakeGetter<TSuper, bool>(fieldInfo), MakeSetter<TSuper, bool>(fieldInfo));
                                foreach (object constraint in constraints)
                                    StaticCheckConstraint(m_Type, fieldInfo, constraint, typeof(ODXConstraintBooleanAttribute));
                            }
                            // String checking
                            else if (fieldInfo.FieldType == typeof(string))
                            {
                                foreach (object constraint in constraints)
                                    StaticCheckConstraint(m_Type, fieldInfo, constraint, typeof(ODXConstraintStringAttribute));
                            }
                            // Datetime checking
                            else if (fieldInfo.FieldType == typeof(DateTime))
                            {
                                // no constraint parameter
                            }
                            // Getter/Setter optimization for objects of type 'TVector2D'
                            else if (fieldInfo.FieldType == typeof(TVector2D))
                            {
                                if (m_DicoGetterSetterVector2D == null)
                                    m_DicoGetterSetterVector2D = new TDictionaryLight<int, TODXTypeDataGetterSetter<TVector2D>>();
                                // Same index rule as for int fields; the TVector2D value is copied
                                // in and out by the emitted delegates.
                                m_DicoGetterSetterVector2D[list.Count] = new TODXTypeDataGetterSetter<TVector2D>(MakeGetter<TSuper, TVector2D>(fieldInfo), MakeSetter<TSuper, TVector2D>(fieldInfo));
                                foreach (object constraint in constraints)
                                    StaticCheckConstraint(m_Type, fieldInfo, constraint, typeof(ODXConstraintVector2DAttribute));
                            }
                            // Color checking
                            else if (fieldInfo.FieldType == typeof(TColor))
                            {
                                foreach (object constraint in constraints)
                                    StaticCheckConstraint(m_Type, fieldInfo, constraint, typeof(ODXConstraintColorAttribute));
                            }
                            else if (!fieldInfo.FieldType.IsArray && fieldInfo.FieldType.Name == "TList`1" && fieldInfo.FieldType.IsGenericType)
                            {
                                // store static information to make list more easily (avoid to use reflection at runtime)
                                if (m_DicoFieldGenericListType == null)
                                {
                                    // The three list dictionaries are created together, so every
                                    // TList field recorded later has an entry in all three.
                                    m_DicoFieldGenericListType = new TDictionaryLight<FieldInfo, TODXTypeData>();
                                    m_DicoFieldGenericListConstructor = new TDictionaryLight<FieldInfo, ConstructorInfo>();
                                    m_DicoFieldGenericListAdd = new TDictionaryLight<FieldInfo, MethodInfo>();
                                }

                                // The FullName of a closed generic type lists its argument in
                                // double brackets with assembly information, for example
                                // "…TList`1[[System.Int32, mscorlib, …]]". pos lands just after
                                // "[[", the cut up to the next comma gives "System.Int32", and the
                                // last-dot cut leaves "Int32".
                                string nameType = fieldInfo.FieldType.FullName;
                                int pos = nameType.IndexOf("[[") + 2;
                                string nameGenericType = nameType.Substring(pos, nameType.IndexOf(",", pos) - pos);
                                if (nameGenericType.LastIndexOf(".") >= 0)
                                    nameGenericType = nameGenericType.Substring(nameGenericType.LastIndexOf(".") + 1);

                                // Only short names are compared, so a list whose element type
                                // shares this type's name maps to this instance instead of being
                                // looked up through odx.
                                if (nameGenericType == type.Name)
                                {
                                    foreach (object constraint in constraints)
                                        StaticCheckConstraint(m_Type, fieldInfo, constraint, typeof(ODXConstraintListAttribute));

                                    // List on this type
                                    m_DicoFieldGenericListType[fieldInfo] = this;
                                }
                                else if (nameGenericType == "Int32")
                                {
                                    // No list of objects here
                                    m_DicoFieldGenericListType[fieldInfo] = null;

                                    // Int32 lists are recorded with a null type, which
                                    // GetGenericTypeOfList reports as int and which the clone and
                                    // compare code handle as plain integer lists.
                                    foreach (object constraint in constraints)
                                        StaticCheckConstraint(m_Type, fieldInfo, constraint, typeof(ODXConstraintIntListAttribute));
                                }
                                else
                                {
                                    // Any other element type is looked up in odx by its short
                                    // name, and whatever that lookup returns at this point is
                                    // stored for the field.
                                    foreach (object constraint in constraints)
                                        StaticCheckConstraint(m_Type, fieldInfo, constraint, typeof(ODXConstraintListAttribute));

                                    // List on other type
                                    m_DicoFieldGenericListType[fieldInfo] = odx.GetTypeData(nameGenericType);
                                }

                                // The int-capacity constructor and Add method are resolved now so
                                // CreateGenericList and GetGenericListAddMethod need no further
                                // type search later.
                                m_DicoFieldGenericListConstructor[fieldInfo] = fieldInfo.FieldType.GetConstructor(new Type[] { typeof(int) });
                                m_DicoFieldGenericListAdd[fieldInfo] = fieldInfo.FieldType.GetMethod("Add");
                            }

                            // Appended only after the getter/setter and list entries are
                            // registered, which keeps list.Count above equal to this field's
                            // index.
                            list.Add(fieldInfo);
                        }

                        // Add it even if it is not an ODX property. It is used in the XODXCommon
                        foreach (object constraint in constraints)
                        {
                            // With several constraint attributes on one field, each assignment
                            // replaces the previous one, so only the last returned is kept.
                            if (m_DicoConstraint == null)
                                m_DicoConstraint = new TDictionary<TString, ODXConstraintAttribute>();
                            m_DicoConstraint[fieldInfo.Name] = constraint as ODXConstraintAttribute;
                        }
                    }

                    // From here on the field order is fixed; every index-keyed table above refers
                    // to positions in this array.
                    m_FieldInfoArray = list.ToArray();
                }
            }
        }

        /// <summary>
        /// Stops at the first failing field with error set to "Field &lt;name&gt;:" plus a newline
        /// and the constraint's own message. Constraint methods then run in list order. On success
        /// error is null. A null provider or world simply skips the checks that need it.
        /// </summary>
        public bool CheckConstraintIsOk(TSuper obj, IGetFXById getFXByIdOrNull, IGetResourceById getResourceByIdOrNull, TWorld worldOrNull, out string error)
        {
            foreach (FieldInfo fieldInfo in m_FieldInfoArray)
            {
                // The constraint is read by the field's name and its IsDeprecated is read
                // directly, so this loop relies on every ODX field having a constraint; deprecated
                // constraints skip the field entirely.
                ODXConstraintAttribute constraint = GetConstraint(fieldInfo.Name);

                if (!constraint.IsDeprecated)
                {
                    // The first matching type test wins. The FX, unit, people and resource
                    // branches also need their provider, so with a null provider that constraint
                    // falls through to the later tests instead.
                    if (constraint is ODXConstraintBooleanAttribute)
                    {
                        bool isOk = (constraint as ODXConstraintBooleanAttribute).IsOk(Convert.ToBoolean(fieldInfo.GetValue(obj)), out error);
                        if (!isOk)
                        {
                            // Example: a field named Speed failing with message "too high"
                            // produces "Field Speed:", a line break, then "too high".
                            error = "Field " + fieldInfo.Name + ": " + Environment.NewLine + error;
                            return false;
                        }
                    }
                    else if (constraint is ODXConstraintDoubleAttribute)
                    {
                        bool isOk = (constraint as ODXConstraintDoubleAttribute).IsOk(Convert.ToDouble(fieldInfo.GetValue(obj)), out error);
                        if (!isOk)
                        {
                            error = "Field " + fieldInfo.Name + ": " + Environment.NewLine + error;
                            return false;
                        }
                    }
                    else if (constraint is ODXConstraintInt64Attribute)
                    {
                        bool isOk = (constraint as ODXConstraintInt64Attribute).IsOk(Convert.ToInt64(fieldInfo.GetValue(obj)), out error);
                        if (!isOk)
                        {
                            error = "Field " + fieldInfo.Name + ": " + Environment.NewLine + error;
                            return false;
                        }
                    }
                    else if (constraint is ODXConstraintFXAttribute && getFXByIdOrNull != null)
                    {
                        // Ids above zero are resolved and checked by IsFXOk. Zero or a negative id
                        // passes only for ODXConstraintIsFXNullOrNotNullAttribute. Otherwise it
                        // fails with "Field <name> is not defined." and no line break.
                        int fxId = Convert.ToInt32(fieldInfo.GetValue(obj));
                        if (fxId > 0)
                        {
                            TCommand fx = getFXByIdOrNull.GetFX(fxId);
                            bool isOk = (constraint as ODXConstraintFXAttribute).IsFXOk(fx, out error);
                            if (!isOk)
                            {
                                error = "Field " + fieldInfo.Name + ": " + Environment.NewLine + error;
                                return false;
                            }
                        }
                        else if (constraint is ODXConstraintIsFXNullOrNotNullAttribute)
                        {
                            // we accept NULL 
                        }
                        else
                        {
                            error = "Field " + fieldInfo.Name + " is not defined.";
                            return false;
                        }
                    }
                    else if (constraint is ODXConstraintIsUnitAttribute && worldOrNull != null)
                    {
                        int unitId = Convert.ToInt32(fieldInfo.GetValue(obj));
                        TUnit unit;
                        // An id missing from UnitDico is passed on as a null unit, so the
                        // constraint's IsUnitOk decides whether a missing unit is acceptable.
                        if (!worldOrNull.UnitDico.TryGetValue(unitId, out unit))
                            unit = null;

                        bool isOk = (constraint as ODXConstraintIsUnitAttribute).IsUnitOk(unit, out error);
                        if (!isOk)
                        {
                            error = "Field " + fieldInfo.Name + ": " + Environment.NewLine + error;
                            return false;
                        }
                    }
                    else if (constraint is ODXConstraintIsPeopleAttribute && worldOrNull != null)
                    {
                        int peopleId = Convert.ToInt32(fieldInfo.GetValue(obj));
                        // The people lookup result is handed to IsPeopleOk as returned, whatever
                        // GetPeopleFromId gives for an unknown id.
                        TPeople people = worldOrNull.GetPeopleFromId(peopleId);
                        bool isOk = (constraint as ODXConstraintIsPeopleAttribute).IsPeopleOk(people, out error);
                        if (!isOk)
                        {
                            error = "Field " + fieldInfo.Name + ": " + Environment.NewLine + error;
                            return false;
                        }
                    }
                    else if (constraint is ODXConstraintResourceAttribute && getResourceByIdOrNull != null)
                    {
                        // The stored id is converted to int and resolved through GetResource_IFP;
                        // the result goes to IsResourceOk unchanged.
                        TResource resource = getResourceByIdOrNull.GetResource_IFP(Convert.ToInt32(fieldInfo.GetValue(obj)));
                        bool isOk = (constraint as ODXConstraintResourceAttribute).IsResourceOk(resource, out error);
                        if (!isOk)
                        {
                            error = "Field " + fieldInfo.Name + ": " + Environment.NewLine + error;
                            return false;
                        }
                    }
                    else if (constraint is ODXConstraintIntAttribute)
                    {
                        // Reached for int constraints only after the FX, unit, people and resource
                        // tests have not matched.
                        bool isOk = (constraint as ODXConstraintIntAttribute).IsOk(Convert.ToInt32(fieldInfo.GetValue(obj)), out error);
                        if (!isOk)
                        {
                            error = "Field " + fieldInfo.Name + ": " + Environment.NewLine + error;
                            return false;
                        }
                    }
                    else if (constraint is ODXConstraintUnitListAttribute)
                    {
                        object list = fieldInfo.GetValue(obj);
                        // Tested before ODXConstraintIntListAttribute and
                        // ODXConstraintListAttribute, so a constraint of this type never reaches
                        // those branches; the value is cast with as, so anything other than a
                        // TList<int> arrives as null.
                        bool isOk = (constraint as ODXConstraintUnitListAttribute).IsOk(TODX.GetSingleton(), worldOrNull, list as TList<int>, out error);
                        if (!isOk)
                        {
                            error = "Field " + fieldInfo.Name + ": " + Environment.NewLine + error;
                            return false;
                        }
                    }
                    else if (constraint is ODXConstraintIntListAttribute)
                    {
                        object list = fieldInfo.GetValue(obj);
                        // Gets the TODX singleton and the world, with the field value cast to
                        // TList<int>.
                        bool isOk = (constraint as ODXConstraintIntListAttribute).IsOk(TODX.GetSingleton(), worldOrNull, list as TList<int>, out error);
                        if (!isOk)
                        {
                            error = "Field " + fieldInfo.Name + ": " + Environment.NewLine + error;
                            return false;
                        }
                    }
                    else if (constraint is ODXConstraintListAttribute)
                    {
                        object list = fieldInfo.GetValue(obj);
                        // Receives every provider plus the singleton, with the field value cast to
                        // IList, so lists of any element type can be checked item by item by the
                        // constraint.
                        bool isOk = (constraint as ODXConstraintListAttribute).IsOk(TODX.GetSingleton(), getFXByIdOrNull, getResourceByIdOrNull, worldOrNull, list as IList, out error);
                        if (!isOk)
                        {
                            error = "Field " + fieldInfo.Name + ": " + Environment.NewLine + error;
                            return false;
                        }
                    }
                    else if (constraint is ODXConstraintStringAttribute)
                    {
                        bool isOk = (constraint as ODXConstraintStringAttribute).IsOk(Convert.ToString(fieldInfo.GetValue(obj)), out error);
                        if (!isOk)
                        {
                            error = "Field " + fieldInfo.Name + ": " + Environment.NewLine + error;
                            return false;
                        }
                    }
                    else if (constraint is ODXConstraintObjectAttribute)
                    {
                        // The raw field value is passed, possibly null, together with all
                        // providers so the constraint can check a nested object.
                        bool isOk = (constraint as ODXConstraintObjectAttribute).IsOk(TODX.GetSingleton(), getFXByIdOrNull, getResourceByIdOrNull, worldOrNull, fieldInfo.GetValue(obj), out error);
                        if (!isOk)
                        {
                            error = "Field " + fieldInfo.Name + ": " + Environment.NewLine + error;
                            return false;
                        }
                    }
                    else if (constraint is ODXConstraintVector2DAttribute)
                    {
                        // Unboxing cast: the stored value must be exactly a TVector2D or the cast
                        // throws InvalidCastException.
                        bool isOk = (constraint as ODXConstraintVector2DAttribute).IsOk((TVector2D)fieldInfo.GetValue(obj), out error);
                        if (!isOk)
                        {
                            error = "Field " + fieldInfo.Name + ": " + Environment.NewLine + error;
                            return false;
                        }
                    }
                    else if (constraint is ODXConstraintColorAttribute)
                    {
                        // Same unboxing rule for TColor fields.
                        bool isOk = (constraint as ODXConstraintColorAttribute).IsOk((TColor)fieldInfo.GetValue(obj), out error);
                        if (!isOk)
                        {
                            error = "Field " + fieldInfo.Name + ": " + Environment.NewLine + error;
                            return false;
                        }
                    }
                }
            }

            // check object constraint (BeforeSendToEditor)
            if (m_ConstraintMethodList != null)
            {
                // The single slot of args is the constraint method's error parameter: after Invoke
                // it holds the message the method wrote, which is copied out when the method
                // returns false.
                error = null;
                object[] args = new object[] { error };
                foreach (MethodInfo methodInfo in m_ConstraintMethodList)
                {
                    // Each method is called on obj in collection order, and the first false result
                    // stops the loop.
                    object result = methodInfo.Invoke(obj, args);
                    bool isOk = Convert.ToBoolean(result);
                    if (!isOk)
                    {
                        error = (string)args[0];
                        return false;
                    }
                }
            }

            // Reached when every field and method passed, so callers always see a null error with
            // a true result.
            error = null;
            return true;
        }

        /// <summary>
        /// Clone the object and replace dico.
        /// </summary>
        internal T CloneAndReplaceNamedObjects<T>(TODX odx, T t) where T : TSuper
        {
            // Unlike Clone, there is no ODX name check and no emitted accessor: every field goes
            // through reflection, and nested TSuper objects and list items go back through
            // odx.CloneAndReplaceNamedObjects for their own copy.
            T clone = CreateObject<T>(true);

            foreach (FieldInfo fieldInfo in m_FieldInfoArray)
            {
                // Value types are boxed and copied; strings are immutable, so sharing the same
                // instance is enough.
                if (fieldInfo.FieldType.IsValueType)
                    fieldInfo.SetValue(clone, fieldInfo.GetValue(t));

                else if (fieldInfo.FieldType == typeof(string))
                    fieldInfo.SetValue(clone, fieldInfo.GetValue(t));

                else if (fieldInfo.FieldType.IsArray)
                {
                    // Only byte arrays are copied, element by element into a buffer from
                    // AllocByteArray; a null array, or one of another element type, leaves the
                    // clone's field as CreateObject produced it.
                    byte[] array = fieldInfo.GetValue(t) as byte[];
                    if (array != null)
                    {
                        byte[] arrayClone = AllocByteArray(array.Length);

                        for (int i = 0; i < array.Length; i++)
                            arrayClone[i] = array[i];

                        fieldInfo.SetValue(clone, arrayClone);
                    }
                }
                else
                {
                    object obj = fieldInfo.GetValue(t);
                    if (obj != null)
                    {
                        // A TList is recognised by the same name test used in the constructor, so
                        // GetGenericTypeOfList finds the entry recorded there.
                        if (fieldInfo.FieldType.Name == "TList`1" && fieldInfo.FieldType.IsGenericType)
                        {
                            Type type = GetGenericTypeOfList(fieldInfo);
                            if (type == typeof(int))
                            {
                                // Else, we clone the list of int
                                TList<int> listInt = obj as TList<int>;
                                // A new list with capacity equal to the source count receives all
                                // values, so later edits to either list do not affect the other.
                                TList<int> listCloneInt = new TList<int>(listInt.Count);
                                listCloneInt.AddRange(listInt);
                                fieldInfo.SetValue(clone, listCloneInt);
                            }
                            else
                            {
                                // Object lists are rebuilt at the source's count, and each item is
                                // cast to TSuper and deep-copied through odx, keeping the original
                                // order.
                                object listClone = CreateGenericList(fieldInfo, (obj as IList).Count);
                                foreach (TSuper item in obj as IList)
                                    (listClone as IList).Add(odx.CloneAndReplaceNamedObjects<TSuper>(item));

                                fieldInfo.SetValue(clone, listClone);
                            }
                        }
                        else
                            fieldInfo.SetValue(clone, odx.CloneAndReplaceNamedObjects<TSuper>(obj as TSuper));
                    }
                }
            }
            return clone;
        }

        /// <summary>
        /// Clone an object. If the object has an ODX name, do not clone it but return it as is.
        /// </summary>
        internal T Clone<T>(TODX odx, T t) where T : TSuper
        {
            // Named objects are shared, not copied: the same reference comes back, so every clone
            // of a parent points at the one named child.
            if (t.ODXName() != null)
                return t;

            // A fresh instance from the factory or the parameterless constructor, whose ODX fields
            // are then overwritten from t.
            T clone = CreateObject<T>(true);

            // Starts at -1 and is incremented before any use, so it always equals the current
            // field's index in m_FieldInfoArray, the key used by the getter/setter dictionaries.
            int count = -1;
            foreach (FieldInfo fieldInfo in m_FieldInfoArray)
            {
                count++;
                if (fieldInfo.FieldType == typeof(int))
                {
                    // Uses the emitted delegates registered for this index, so the int is copied
                    // without boxing through FieldInfo.
                    int value = DicoGetterSetterInt[count].Getter(t);
                    DicoGetterSetterInt[count].Setter(clone, value);
                }
                else if (fieldInfo.FieldType == typeof(bool))
                {
                    bool value = DicoGetterSetterBool[count].Getter(t);
                    DicoGetterSetterBool[count].Setter(clone, value);
                }
                else if (fieldInfo.FieldType == typeof(double))
                {
                    double value = DicoGetterSetterDouble[count].Getter(t);
                    DicoGetterSetterDouble[count].Setter(clone, value);
                }
                else if (fieldInfo.FieldType == typeof(TVector2D))
                {
                    TVector2D value = DicoGetterSetterVector2D[count].Getter(t);
                    DicoGetterSetterVector2D[count].Setter(clone, value);
                }
                else if (fieldInfo.FieldType.IsValueType)
                    fieldInfo.SetValue(clone, fieldInfo.GetValue(t));

                else if (fieldInfo.FieldType == typeof(string))
                    fieldInfo.SetValue(clone, fieldInfo.GetValue(t));

                else if (fieldInfo.FieldType.IsArray)
                {
                    // Same byte-array copy as in CloneAndReplaceNamedObjects: only a non-null
                    // byte[] is duplicated.
                    byte[] array = fieldInfo.GetValue(t) as byte[];
                    if (array != null)
                    {
                        byte[] arrayClone = AllocByteArray(array.Length);

                        for (int i = 0; i < array.Length; i++)
                            arrayClone[i] = array[i];

                        fieldInfo.SetValue(clone, arrayClone);
                    }
                }
                else
                {
                    // A null reference in the source leaves the clone's field as created, rather
                    // than setting it to null.
                    object obj = fieldInfo.GetValue(t);
                    if (obj != null)
                    {
                        if (fieldInfo.FieldType.Name == "TList`1" && fieldInfo.FieldType.IsGenericType)
                        {
                            Type type = GetGenericTypeOfList(fieldInfo);
                            if (type == typeof(int))
                            {
                                // Else, we clone the list of int
                                TList<int> listInt = obj as TList<int>;
                                TList<int> listCloneInt = new TList<int>(listInt.Count);
                                listCloneInt.AddRange(listInt);
                                fieldInfo.SetValue(clone, listCloneInt);
                            }
                            else
                            {
                                // Each item goes through odx.Clone, so named items in the list are
                                // shared while unnamed ones are copied.
                                object listClone = CreateGenericList(fieldInfo, (obj as IList).Count);
                                foreach (TSuper item in obj as IList)
                                    (listClone as IList).Add(odx.Clone<TSuper>(item));

                                fieldInfo.SetValue(clone, listClone);
                            }
                        }
                        else
                            fieldInfo.SetValue(clone, odx.Clone<TSuper>(obj as TSuper));
                    }
                }
            }
            return clone;
        }

        /// <summary>
        /// Compares field by field and returns false at the first difference; true when every ODX
        /// field matches, with two nulls counted as equal.
        /// </summary>
        public bool AreClones(TODX odx, TSuper t, TSuper u)
        {
            foreach (FieldInfo fieldInfo in m_FieldInfoArray)
            {
                // Value types are compared through boxed Equals, so the struct's own Equals
                // decides.
                if (fieldInfo.FieldType.IsValueType)
                {
                    if (!fieldInfo.GetValue(t).Equals(fieldInfo.GetValue(u)))
                        return false;
                }
                else if (fieldInfo.FieldType == typeof(string))
                {
                    string str1 = (string)fieldInfo.GetValue(t);
                    string str2 = (string)fieldInfo.GetValue(u);
                    // In C# this string inequality compares contents, and two null strings count
                    // as equal.
                    if (str1 != str2)
                        return false;
                }
                else if (fieldInfo.FieldType.IsArray)
                {
                    // Arrays are read as byte[] and must both be null, or both non-null with
                    // matching contents.
                    byte[] array1 = (byte[])fieldInfo.GetValue(t);
                    byte[] array2 = (byte[])fieldInfo.GetValue(u);
                    if (array1 == null && array2 != null)
                        return false;
                    else if (array1 != null && array2 == null)
                        return false;
                    else if (array1 != null && array2 != null)
                    {
                        // Arrays of different length are never clones; bytes are then compared
                        // pairwise, in order.
                        if (array1.Length != array2.Length)
                            return false;
                        for (int i = 0; i < array1.Length; i++)
                            if (array1[i] != array2[i])
                                return false;
                    }
                }
                else
                {
                    object obj1 = fieldInfo.GetValue(t);
                    object obj2 = fieldInfo.GetValue(u);

                    if (obj1 == null && obj2 != null)
                        return false;
                    else if (obj1 != null && obj2 == null)
                        return false;
                    else if (obj1 != null && obj2 != null)
                    {
                        // Lists compare counts first. Int lists then go to
                        // THelperIntList.AreListEqual, and object lists compare items pairwise at
                        // the same position through odx.AreClones.
                        if (fieldInfo.FieldType.Name == "TList`1" && fieldInfo.FieldType.IsGenericType)
                        {
                            IList list1 = obj1 as IList;
                            IList list2 = obj2 as IList;

                            if (list1.Count != list2.Count)
                                return false;
                            else
                            {
                                if (GetGenericTypeOfList(fieldInfo) == typeof(int))
                                {
                                    if (!THelperIntList.AreListEqual(list1 as TList<int>, list2 as TList<int>, true))
                                        return false;
                                }
                                else
                                {
                                    for (int i = 0; i < list1.Count; i++)
                                    {
                                        TSuper item1 = list1[i] as TSuper;
                                        TSuper item2 = list2[i] as TSuper;
                                        if (!odx.AreClones(item1, item2))
                                            return false;
                                    }
                                }
                            }
                        }
                        else if (!odx.AreClones(obj1 as TSuper, obj2 as TSuper))
                            return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Creates seven fresh lists and fills them by walking obj and its nested objects and
        /// lists; the ref parameters below let every recursive call add to these same lists.
        /// </summary>
        public void GetDependencies(TSuper obj, out TList<int> mapVerIdList, out TList<int> unitTypeVerIdList, out TList<int> fxVerIdList, out TList<int> animationVerIdList, out TList<int> imageVerIdList, out TList<int> soundVerIdList, out TList<int> artifactIdList)
        {
            mapVerIdList = new TList<int>();
            fxVerIdList = new TList<int>();
            animationVerIdList = new TList<int>();
            imageVerIdList = new TList<int>();
            unitTypeVerIdList = new TList<int>();
            soundVerIdList = new TList<int>();
            artifactIdList = new TList<int>();
            PrivateGetDependencies(obj, ref mapVerIdList, ref unitTypeVerIdList, ref fxVerIdList, ref animationVerIdList, ref imageVerIdList, ref soundVerIdList, ref artifactIdList);
        }

        private void PrivateGetDependencies(TSuper obj, ref TList<int> mapVerIdList, ref TList<int> unitTypeVerIdList, ref TList<int> fxVerIdList, ref TList<int> animationVerIdList, ref TList<int> imageVerIdList, ref TList<int> soundVerIdList, ref TList<int> artifactIdList)
        {
            // Looks up the type data for obj's runtime type through the singleton instead of using
            // this, so a derived instance is walked with its own field set.
            TODXTypeData typeData = TODX.GetSingleton().GetTypeData(obj.GetType());
            foreach (FieldInfo fieldInfo in typeData.FieldInfoArray)
            {
                ODXConstraintAttribute constraint = typeData.GetConstraint(fieldInfo.Name);

                // Deprecated constraints contribute nothing, and fields with any other constraint
                // type are skipped.
                if (!constraint.IsDeprecated)
                {
                    if (constraint is ODXConstraintIsFXAttribute)
                    {
                        // FX, image and artifact ids are added only when positive. Sound,
                        // animation, unit type and map ids are added whatever their value, zero
                        // included. Every add goes through Add_IFN.
                        Int32 id = Convert.ToInt32(fieldInfo.GetValue(obj));
                        if (id > 0)
                            fxVerIdList.Add_IFN(id);
                    }
                    else if (constraint is ODXConstraintIsImageAttribute)
                    {
                        Int32 id = Convert.ToInt32(fieldInfo.GetValue(obj));
                        if (id > 0)
                            imageVerIdList.Add_IFN(id);
                    }
                    else if (constraint is ODXConstraintIsSoundAttribute)
                        soundVerIdList.Add_IFN(Convert.ToInt32(fieldInfo.GetValue(obj)));

                    else if (constraint is ODXConstraintIsArtifactAttribute)
                    {
                        Int32 id = Convert.ToInt32(fieldInfo.GetValue(obj));
                        if (id > 0)
                            artifactIdList.Add_IFN(id);
                    }
                    else if (constraint is ODXConstraintIsAnimationAttribute)
                        animationVerIdList.Add_IFN(Convert.ToInt32(fieldInfo.GetValue(obj)));

                    else if (constraint is ODXConstraintIsUnitTypeAttribute)
                        unitTypeVerIdList.Add_IFN(Convert.ToInt32(fieldInfo.GetValue(obj)));

                    else if (constraint is ODXConstraintIsMapAttribute)
                        mapVerIdList.Add_IFN(Convert.ToInt32(fieldInfo.GetValue(obj)));

                    else if (constraint is ODXConstraintObjectAttribute)
                    {
                        // A null child, or a value that is not a TSuper, is skipped; otherwise its
                        // own type data continues the walk into the same lists.
                        TSuper child = fieldInfo.GetValue(obj) as TSuper;
                        if (child != null)
                        {
                            TODXTypeData childTypeData = TODX.GetSingleton().GetTypeData(child.GetType());
                            childTypeData.PrivateGetDependencies(child, ref mapVerIdList, ref unitTypeVerIdList, ref fxVerIdList, ref animationVerIdList, ref imageVerIdList, ref soundVerIdList, ref artifactIdList);
                        }
                    }
                    else if (constraint is ODXConstraintListAttribute)
                    {
                        object list = fieldInfo.GetValue(obj);
                        if (list != null)
                        {
                            // Every item is cast to TSuper and walked with the type data of its
                            // own runtime type, so mixed lists are handled item by item.
                            foreach (object item in list as IList)
                            {
                                TODXTypeData childTypeData = TODX.GetSingleton().GetTypeData((item as TSuper).GetType());
                                childTypeData.PrivateGetDependencies(item as TSuper, ref mapVerIdList, ref unitTypeVerIdList, ref fxVerIdList, ref animationVerIdList, ref imageVerIdList, ref soundVerIdList, ref artifactIdList);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prefers the factory, else the parameterless constructor; the as cast gives null instead
        /// of throwing when the created object is not a T.
        /// </summary>
        public T CreateObject<T>(bool assertIfBadType) where T : TSuper
        {
            object obj = null;
            if (m_FactoryOrNull != null)
                obj = m_FactoryOrNull();
            else
                obj = m_ConstructorInfo.Invoke(Type.EmptyTypes);

            T t = obj as T;

            return t;
        }

        /// <summary>
        /// Emits a two-argument method: ldarg.0 loads the instance, ldarg.1 the value, and stfld
        /// writes it into the field. The DynamicMethod is associated with type T, and the resulting
        /// delegate avoids FieldInfo.SetValue and its boxing on each call.
        /// </summary>
        static private Action<T, TValue> MakeSetter<T, TValue>(FieldInfo field)
        {
            DynamicMethod m = new DynamicMethod("setter" + field.Name, typeof(void), new[] { typeof(T), typeof(TValue) }, typeof(T));
            ILGenerator il = m.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Stfld, field);
            il.Emit(OpCodes.Ret);
            return (Action<T, TValue>)m.CreateDelegate(typeof(Action<T, TValue>));
        }

        /// <summary>
        /// Emits ldarg.0 then ldfld to return the field's value from the instance, associated with
        /// type T like MakeSetter; the delegate avoids FieldInfo.GetValue and its boxing.
        /// </summary>
        static private Func<T, TValue> MakeGetter<T, TValue>(FieldInfo field)
        {
            DynamicMethod m = new DynamicMethod("getter" + field.Name, typeof(TValue), new[] { typeof(T) }, typeof(T));
            ILGenerator il = m.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, field);
            il.Emit(OpCodes.Ret);
            return (Func<T, TValue>)m.CreateDelegate(typeof(Func<T, TValue>));
        }
    }
}
