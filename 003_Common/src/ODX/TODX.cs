/*
 * Keeps a registry of persistable types and converts graphs of TSuper-derived objects to and from
 * node trees, strings and binary buffers. Registration fills two lookup tables, one by type name
 * and one by numeric id, and folds each type's name, id, field names and field type names into a
 * version key. Loading goes through a transaction in stages: nodes are preloaded and checked, then
 * objects are created, then filled. After that the collected entries are added to the database and
 * LaunchOnLoaded is called on each created object. Saving reads each object's fields by reflection
 * and builds node declarations, which an encoder then turns into text. The binary paths pass the
 * work to fast or verbose serializers that are taken from a cache and returned to it after each
 * call.
 */
namespace Common.ODX
{
    using Common;
    using Common.Base;
    using Common.Generic;
    using Common.Geom;
    using Common.Helper;
    using Common.Interface;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;
    using System.Reflection.Emit;

    /// <summary>
    /// Each new instance becomes the one GetSingleton returns. Several serialization overloads call
    /// GetSingleton() instead of this, so those overloads act on the most recently constructed
    /// TODX.
    /// </summary>
    public class TODX: TSuper
    {
        /// <summary>
        /// Overwritten by every constructor call; GetSingleton returns null until the first TODX
        /// has been constructed.
        /// </summary>
        private static TODX m_Singleton;
        /// <summary>
        /// Starts from the hash of a fixed string, then each registration XORs more hash codes into
        /// it. Because XOR is commutative, the key does not depend on the order in which equal
        /// contributions arrive.
        /// </summary>
        private int m_VersionKey;
        private TODXDatabase m_ODDatabase;
        /// <summary>
        /// Holds the same TODXTypeData objects as m_DicoTypeById, keyed by the simple type name
        /// without namespace.
        /// </summary>
        private TDictionary<TString, TODXTypeData> m_DicoTypeByName;
        /// <summary>
        /// Keyed by TypeId. GetAllRegisteredNonAbstractSubType enumerates this table, so it alone
        /// decides which types that method can return.
        /// </summary>
        private TDictionary<int, TODXTypeData> m_DicoTypeById;
        private ILog m_Logger;

        public static TODX GetSingleton()
        {
            return m_Singleton;
        }

        public int VersionKey
        {
            get
            {
                return this.m_VersionKey;
            }
        }

        public TODXDatabase ODXDatabase
        {
            get
            {
                return this.m_ODDatabase;
            }
        }

        public TODX(TODXDatabase odDatabase, ILog logger)
        {
            this.m_Logger = logger;
            // Set before the tables exist and before TSuper is registered, so GetSingleton already
            // returns this instance while the constructor is still running.
            m_Singleton = this;
            // Seed value; every later registration XORs into it.
            this.m_VersionKey = "InitVersionKey".GetHashCode();
            this.m_ODDatabase = odDatabase;
            this.m_DicoTypeByName = new TDictionary<TString, TODXTypeData>();
            this.m_DicoTypeById = new TDictionary<int, TODXTypeData>();
            // Registers the root class first, so it has type data and contributes to the version
            // key before any other registration.
            this.RegisterType(typeof(TSuper), true);
        }

        /// <summary>
        /// The id goes to TODXTypeData.SetNextTypeId before the ordinary registration constructs
        /// its TODXTypeData, so the two calls must stay in this order.
        /// </summary>
        public void RegisterType(Type type, bool isCommon, int typeId)
        {
            TODXTypeData.SetNextTypeId(typeId);
            this.RegisterType(type, isCommon);
        }

        /// <summary>
        /// Runs the same steps as the three-argument RegisterType with a null factory. Registering
        /// a name again replaces its by-name entry; the by-id entry is replaced only when the new
        /// TypeId equals an existing key.
        /// </summary>
        public void OverrideRegisterType(Type type, bool isCommon)
        {
            TODXTypeData data = new TODXTypeData(type, this, isCommon, null);
            this.m_DicoTypeByName[type.Name] = data;
            this.m_DicoTypeById[data.TypeId] = data;
            // Name and id are joined as text before hashing, so the same type under another id
            // changes the key: a type named Foo with id 7 contributes the hash of "Foo7".
            this.m_VersionKey ^= (type.Name + data.TypeId).GetHashCode();
            // Field hashes are added only when the type data exposes a field array. With a null
            // array, only the name and id reach the key.
            if (data.FieldInfoArray != null)
            {
                foreach (FieldInfo info in data.FieldInfoArray)
                {
                    this.m_VersionKey ^= info.Name.GetHashCode();
                    this.m_VersionKey ^= info.FieldType.Name.GetHashCode();
                }
            }
        }

        /// <summary>
        /// Main registration path. The factory, which may be null, goes to the TODXTypeData
        /// constructor. Both tables are then updated and the version key is extended exactly as in
        /// OverrideRegisterType.
        /// </summary>
        public void RegisterType(Type type, bool isCommon, Func<TSuper> factoryOrNull)
        {
            TODXTypeData data = new TODXTypeData(type, this, isCommon, factoryOrNull);
            this.m_DicoTypeByName[type.Name] = data;
            this.m_DicoTypeById[data.TypeId] = data;
            // Same key update as OverrideRegisterType; keeping the two methods identical keeps the
            // version key consistent whichever one is used.
            this.m_VersionKey ^= (type.Name + data.TypeId).GetHashCode();
            if (data.FieldInfoArray != null)
            {
                foreach (FieldInfo info in data.FieldInfoArray)
                {
                    this.m_VersionKey ^= info.Name.GetHashCode();
                    this.m_VersionKey ^= info.FieldType.Name.GetHashCode();
                }
            }
        }

        public void RegisterType(Type type, bool isCommon)
        {
            this.RegisterType(type, isCommon, (Func<TSuper>)null);
        }

        public bool IsTypeRegistered(Type type)
        {
            return this.IsTypeRegistered(type.Name);
        }

        /// <summary>
        /// Matching is by simple type name, so two types with the same Name in different namespaces
        /// share one entry, and the later registration wins.
        /// </summary>
        public bool IsTypeRegistered(string typeStr)
        {
            return this.m_DicoTypeByName.ContainsKey(typeStr);
        }

        public TODXTypeData GetTypeData(Type type)
        {
            return this.GetTypeData(type.Name);
        }

        public TODXTypeData GetTypeData(string typeStr)
        {
            return this.m_DicoTypeByName[typeStr];
        }

        internal TODXTypeData GetTypeData(int typeId)
        {
            return this.m_DicoTypeById[typeId];
        }

        /// <summary>
        /// Scans every registered type data and keeps concrete classes that derive from type.
        /// Type.IsSubclassOf follows class inheritance only, so passing an interface matches
        /// nothing unless includeRoot matches it directly. For example, with type = A, includeRoot
        /// = true and registered A (abstract), B : A and C : B, the result holds B and C; A is
        /// excluded because it is abstract.
        /// </summary>
        public ICollection<Type> GetAllRegisteredNonAbstractSubType(Type type, bool includeRoot)
        {
            TList<Type> list = new TList<Type>();
            foreach (TODXTypeData data in this.m_DicoTypeById.Values)
            {
                if (data.Type.IsSubclassOf(type) || (includeRoot && (type == data.Type)))
                {
                    if (!data.Type.IsAbstract)
                    {
                        list.Add(data.Type);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// A transaction only gathers node objects. Nothing is checked, created or stored until it
        /// is closed.
        /// </summary>
        public TODXTransaction OpenTransaction()
        {
            return new TODXTransaction();
        }

        /// <summary>
        /// Closes with commit. The created root objects are thrown away, and only the error list is
        /// returned, which is empty on success.
        /// </summary>
        public TList<string> CloseTransaction(TODXTransaction transaction)
        {
            TList<TSuper> createdRootObjectList;
            return this.PrivateCloseTransaction(transaction, true, out createdRootObjectList);
        }

        /// <summary>
        /// Runs the load pipeline: preload every node, report unknown types and name clashes,
        /// create all objects, fill them, then optionally add them to the database and call
        /// LaunchOnLoaded. Each stage runs only when the error list is still empty.
        /// createdRootObjectList stays null unless every stage succeeds, and then it holds one
        /// object per transaction node, in node order.
        /// </summary>
        private TList<string> PrivateCloseTransaction(TODXTransaction transaction, bool bCommitAtTheEnd, out TList<TSuper> createdRootObjectList)
        {
            TList<string> list = new TList<string>();
            createdRootObjectList = null;

            // Locking the instance lets only one transaction at a time go through validation,
            // creation and commit on this TODX, so the database checks and the later AddObject
            // calls do not interleave with another close.
            lock (this)
            {
                TDictionary<TString, string> dictionary = new TDictionary<TString, string>();
                TList<string> loadedFileNames = new TList<string>();
                foreach (TODXNodeObject obj2 in transaction.List)
                {
                    // Preload walks each node tree and records every type name it meets as a key
                    // of dictionary, and every declared object name in loadedFileNames. No object
                    // exists at this point.
                    obj2.Preload("", dictionary, loadedFileNames);
                }
                foreach (TString str in dictionary.Keys)
                {
                    string str2 = str;
                    // A type must be registered by simple name before any object of it can be
                    // built. An unregistered name is reported once as "UNKNOWN TYPE " followed by
                    // the name, however many nodes use it.
                    if (!this.m_DicoTypeByName.ContainsKey(str2))
                    {
                        list.Add("UNKNOWN TYPE " + str2);
                    }
                }
                TDictionary<TString, string> dictionary2 = new TDictionary<TString, string>();
                // Each declared name must be new to the database and unique within the
                // transaction. A name already in the database is reported on every occurrence and
                // never entered in dictionary2. For a name X absent from the database and declared
                // twice, the first occurrence passes and the second gives "NAME X CAN'T BE
                // INSERTED TWICE DURING TRANSACTION".
                foreach (string str3 in loadedFileNames)
                {
                    if (this.m_ODDatabase.HasObject(str3))
                    {
                        list.Add("NAME " + str3 + " ALREADY EXISTS IN DATABASE");
                        continue;
                    }
                    if (dictionary2.ContainsKey(str3))
                    {
                        list.Add("NAME " + str3 + " CAN'T BE INSERTED TWICE DURING TRANSACTION");
                        continue;
                    }
                    dictionary2[str3] = str3;
                }
                // Objects are built only when every check above passed. Otherwise the errors are
                // returned, and no object is created and the database is not touched.
                if (list.Count == 0)
                {
                    // doneToSuper maps each node to the object built for it. dataBaseToAdd
                    // collects the name-to-object entries to commit. Both are shared by every
                    // node, so the nodes see one another's objects.
                    TDictionary<TODXNode, TSuper> doneToSuper = new TDictionary<TODXNode, TSuper>();
                    TDictionary<TString, TSuper> dataBaseToAdd = new TDictionary<TString, TSuper>();
                    foreach (TODXNodeObject obj3 in transaction.List)
                    {
                        obj3.CreateObjects(this, "", doneToSuper, dataBaseToAdd);
                    }
                    // Every node's objects are created before any node is filled, so filling a
                    // node can resolve objects created for nodes that come later in the list
                    // through the shared dictionaries.
                    foreach (TODXNodeObject obj4 in transaction.List)   
                    {
                        // FillObjects may add errors to the same list. If it does, the objects
                        // already created are dropped without being committed or notified.
                        obj4.FillObjects(this, "", doneToSuper, dataBaseToAdd, list);
                    }
                    if (list.Count == 0)
                    {
                        // Without commit (the dry-run path), the objects are still created, filled
                        // and notified, but nothing is added to the database.
                        if (bCommitAtTheEnd)
                        {
                            foreach (TString str4 in dataBaseToAdd.Keys)
                            {
                                string str5 = str4;
                                this.m_ODDatabase.AddObject(str5, dataBaseToAdd[str5]);
                            }
                        }
                        // LaunchOnLoaded runs only after every object has been filled, so an
                        // object may rely on its references being populated. It runs on every
                        // created object, not only on roots.
                        foreach (TSuper super in doneToSuper.Values)
                        {
                            super.LaunchOnLoaded();
                        }
                        createdRootObjectList = new TList<TSuper>();
                        // Roots are looked up by their transaction node, so the result follows the
                        // order in which nodes were added to the transaction.
                        foreach (TODXNodeObject obj7 in transaction.List)
                        {
                            createdRootObjectList.Add(doneToSuper[obj7]);
                        }
                    }
                }
            }
            return list;
        }

        public void LoadPartOfTransaction(TODXTransaction transaction, TList<TODXNodeObject> list)
        {
            // Can be called several times on one open transaction; all appended nodes are checked
            // and loaded together when it closes.
            transaction.List.AddRange(list);
        }

        /// <summary>
        /// One-shot load: open, append all nodes, close with commit. Returns the error list, which
        /// is empty on success.
        /// </summary>
        public TList<string> Load(TList<TODXNodeObject> list)
        {
            TODXTransaction transaction = this.OpenTransaction();
            this.LoadPartOfTransaction(transaction, list);
            TList<string> list2 = this.CloseTransaction(transaction);
            return list2;
        }

        public void Rollback(TODXTransaction transaction)
        {
        }

        /// <summary>
        /// Runs the full pipeline, including object creation and LaunchOnLoaded, but skips the
        /// database insertion, so the returned errors show whether a committed load would succeed.
        /// </summary>
        public TList<string> TryTransactionWithoutCommit(TList<TODXNodeObject> list)
        {
            TODXTransaction transaction = this.OpenTransaction();
            this.LoadPartOfTransaction(transaction, list);
            TList<TSuper> list2;
            return this.PrivateCloseTransaction(transaction, false, out list2);
        }

        public TList<TSuper> DeserializeObjectListFromString(string input, out TList<string> errorList)
        {
            // Uses a TODXSerializer bound to this instance as the default decoder.
            return this.DeserializeObjectListFromString(input, out errorList, new TODXSerializer(this, false));
        }

        public TList<TSuper> DeserializeObjectListFromString(string input, out TList<string> errorList, TODXEncoder odxEncoder)
        {
            // The encoder turns the text into node objects; the loading itself then follows the
            // same transaction path as Load, with commit.
            TList<TODXNodeObject> list = odxEncoder.Decode(input);
            TODXTransaction transaction = this.OpenTransaction();
            this.LoadPartOfTransaction(transaction, list);
            TList<TSuper> createdRootObjectList=null;
            TList<TSuper> list3 = null;
            errorList = this.PrivateCloseTransaction(transaction, true, out createdRootObjectList);
            // Returns null whenever errorList is not empty, so callers must check errorList before
            // using the result.
            if (errorList.Count == 0)
            {
                list3 = createdRootObjectList;
            }
            return list3;
        }

        /// <summary>
        /// Deserializes with commit and then requires exactly one root of type T. Any mismatch adds
        /// a message and returns null. The objects have already been added to the database and
        /// notified by then.
        /// </summary>
        public T DeserializeObjectFromString<T>(string input, out TList<string> errorList, TODXEncoder odxEncoder) where T: class
        {
            TList<TSuper> list = this.DeserializeObjectListFromString(input, out errorList, odxEncoder);
            // If loading failed, list is null and errorList already explains why, so the count is
            // checked only after a successful load.
            if (errorList.Count == 0)
            {
                if (list.Count == 1)
                {
                    if (list[0] is T)
                    {
                        return (T) (list[0] as T);
                    }
                    // Example: a text holding one TCircle root requested as a TRectangle gives
                    // "Deserialized object is a TCircle instead of a TRectangle".
                    errorList.Add("Deserialized object is a " + list[0].GetType().Name + " instead of a " + typeof(T).Name);
                }
                else
                {
                    // Example: two roots give "2 objects deserialized instead of 1".
                    errorList.Add(list.Count + " objects deserialized instead of 1");
                }
            }
            return default(T);
        }

        /// <summary>
        /// For one object, lists the objects its fields point to, with a count per target. Only
        /// class fields that are not strings or arrays are inspected, and TList fields are read
        /// element by element except int lists. The first sighting of a target stores 0 and each
        /// further sighting adds 1, so an object held three times in one list gets 2.
        /// </summary>
        private TDictionary<TSuper, int> GetReferencedObjects(TSuper obj)
        {
            TDictionary<TSuper, int> dicoNbReference = new TDictionary<TSuper, int>();
            string key = obj.GetType().Name;
            TODXTypeData typeData = this.GetTypeData(key);
            foreach (FieldInfo info in typeData.FieldInfoArray)
            {
                if (info.FieldType != typeof(string))
                {
                    // Value types (int, double, bool, structs) and arrays carry no object
                    // references here, so they are skipped.
                    if (!info.FieldType.IsClass || info.FieldType.IsArray)
                    {
                        continue;
                    }
                    // A generic TList field is recognised by its type name "TList`1". Its elements
                    // are counted, but a TList<int> holds numbers, not objects, and is skipped.
                    if ((info.FieldType.Name == "TList`1") && info.FieldType.IsGenericType)
                    {
                        if (typeData.GetGenericTypeOfList(info) != typeof(int))
                        {
                            object obj3 = info.GetValue(obj);
                            if (obj3 != null)
                            {
                                System.Collections.IEnumerable enumerable = obj3 as System.Collections.IEnumerable;
                                foreach (object obj5 in enumerable)
                                {
                                    if (!dicoNbReference.ContainsKey(obj5 as TSuper))
                                    {
                                        dicoNbReference[obj5 as TSuper] = 0;
                                    }
                                    else
                                    {
                                        dicoNbReference[obj5 as TSuper] = dicoNbReference[obj5 as TSuper] + 1;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Any other class field is treated as a single reference and counted the
                        // same way as a list element.
                        object obj2 = info.GetValue(obj);
                        if (obj2 != null)
                        {
                            if (!dicoNbReference.ContainsKey(obj2 as TSuper))
                            {
                                dicoNbReference[obj2 as TSuper] = 0;
                            }
                            else
                            {
                                dicoNbReference[obj2 as TSuper] = dicoNbReference[obj2 as TSuper] + 1;
                            }
                        }
                    }
                }
            }
            return dicoNbReference;
        }

        /// <summary>
        /// Depth-first walk from the given objects. dicoDone records every object visited, so a
        /// cycle or a shared object is expanded only once. Each object's per-target counts from
        /// GetReferencedObjects are added into dicoNbReference before the target is visited in
        /// turn.
        /// </summary>
        private void RecurseGetReferencedObjects(TList<TSuper> objectList, TDictionary<TSuper, TSuper> dicoDone, TDictionary<TSuper, int> dicoNbReference)
        {
            foreach (TSuper surs in objectList)
            {
                if (!dicoDone.ContainsKey(surs))
                {
                    // Marked before its references are followed, so a cycle leading back to this
                    // object stops at the dicoDone check instead of recursing forever.
                    dicoDone[surs] = surs;
                    TDictionary<TSuper, int> referencedObjects = this.GetReferencedObjects(surs);
                    foreach (TSuper super in referencedObjects.Keys)
                    {
                        if (!dicoNbReference.ContainsKey(super))
                        {
                            dicoNbReference[super] = referencedObjects[super];
                        }
                        else
                        {
                            dicoNbReference[super] = dicoNbReference[super] + referencedObjects[super];
                        }
                        TList<TSuper> subList = new TList<TSuper>(1);
                        subList.Add(super);
                        this.RecurseGetReferencedObjects(subList, dicoDone, dicoNbReference);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the whole graph below the objects to save and returns each unnamed object whose
        /// accumulated count from RecurseGetReferencedObjects is above 1. Save gives these objects
        /// generated "__internal_" names, and their position in this list is the number in that
        /// name.
        /// </summary>
        private TList<TSuper> GetAllDoubleReferencedUnnamedObjects(TList<TSuper> objectListToSave)
        {
            TList<TSuper> list = new TList<TSuper>();
            TDictionary<TSuper, int> dicoNbReference = new TDictionary<TSuper, int>();
            this.RecurseGetReferencedObjects(objectListToSave, new TDictionary<TSuper, TSuper>(), dicoNbReference);
            foreach (TSuper super in dicoNbReference.Keys)
            {
                if (dicoNbReference[super] <= 1)
                    continue;
                // Objects that already have an ODXName are written by that name, so they never
                // need a generated one.
                if (super.ODXName() == null)
                    list.Add(super);
            }
            return list;
        }

        /// <summary>
        /// Turns each object into a node declaration and stores it in doneDico. Fields are read
        /// through the type's FieldInfoArray, and referenced unnamed objects are saved recursively
        /// into the same doneDico. A field holding its default value (0, false, null, the empty
        /// DateTime, a zero vector or colour) adds no property, so loading leaves such fields at
        /// their defaults.
        /// </summary>
        private void Save(TList<TSuper> objectListToSave, TDictionary<TSuper, TODXNodeObject> doneDico)
        {
            TList<TSuper> list = new TList<TSuper>(objectListToSave.Count);
            list.AddRange(objectListToSave);
            TList<TSuper> list2 = this.GetAllDoubleReferencedUnnamedObjects(objectListToSave);
            // Only the given roots are placed on this work list, and they are taken from the end,
            // so roots are processed in reverse order. Deeper objects are reached through the
            // recursive Save calls below.
            while (list.Count > 0)
            {
                TSuper super = list.RemoveLastAndReturnIt();
                if (!doneDico.ContainsKey(super))
                {
                    TODXNodeObjectDeclarationWithoutName name;
                    string name1 = super.GetType().Name;
                    TODXTypeData typeData = this.GetTypeData(name1);
                    TODXNodeObjectDeclaration str3;
                    // The declaration kind decides how the object can be referenced: an own name,
                    // a generated "__internal_N" name for the objects picked by
                    // GetAllDoubleReferencedUnnamedObjects, or no name, in which case the object
                    // can only be written inline.
                    if (super.ODXName() != null)
                    {
                        str3 = new TODXNodeObjectDeclarationWithName {
                            Name = super.ODXName()
                        };
                    }
                    else if (list2.Contains(super))
                    {
                        str3 = new TODXNodeObjectDeclarationWithName {
                            Name = "__internal_" + list2.IndexOf(super)
                        };
                    }
                    else
                    {
                        name = new TODXNodeObjectDeclarationWithoutName();
                        str3 = name;
                    }
                    // Recorded before any field is processed, so a recursive Save that comes back
                    // to this object finds it in doneDico and does not build it a second time.
                    doneDico[super] = str3;
                    str3.TypeName = name1;
                    foreach (FieldInfo info in typeData.FieldInfoArray)
                    {
                        // Numbers use the invariant culture so the text does not depend on the
                        // machine's locale: a double 1.5 is always written "1.5", never "1,5".
                        if (info.FieldType == typeof(int))
                        {
                            int num = Convert.ToInt32(info.GetValue(super));
                            if (num != 0)
                            {
                                TODXNodePropertyDeclaration declaration4 = new TODXNodePropertyDeclaration {
                                    NumberValue = num.ToString(CultureInfo.InvariantCulture),
                                    Name = info.Name
                                };
                                if (str3.PropertyList == null)
                                {
                                    str3.PropertyList = new TList<TODXNodePropertyDeclaration>();
                                }
                                str3.PropertyList.Add(declaration4);
                            }
                        }
                        else if (info.FieldType == typeof(long))
                        {
                            long num2 = Convert.ToInt64(info.GetValue(super));
                            if (num2 != 0L)
                            {
                                TODXNodePropertyDeclaration declaration5 = new TODXNodePropertyDeclaration {
                                    NumberValue = num2.ToString(CultureInfo.InvariantCulture),
                                    Name = info.Name
                                };
                                if (str3.PropertyList == null)
                                {
                                    str3.PropertyList = new TList<TODXNodePropertyDeclaration>();
                                }
                                str3.PropertyList.Add(declaration5);
                            }
                        }
                        else if (info.FieldType == typeof(double))
                        {
                            double num3 = Convert.ToDouble(info.GetValue(super));
                            if (num3 != 0.0)
                            {
                                TODXNodePropertyDeclaration declaration6 = new TODXNodePropertyDeclaration {
                                    NumberValue = num3.ToString(CultureInfo.InvariantCulture),
                                    Name = info.Name
                                };
                                if (str3.PropertyList == null)
                                {
                                    str3.PropertyList = new TList<TODXNodePropertyDeclaration>();
                                }
                                str3.PropertyList.Add(declaration6);
                            }
                        }
                        else if (info.FieldType == typeof(bool))
                        {
                            bool flag = Convert.ToBoolean(info.GetValue(super));
                            // Only true is written, as the identifier "true"; false is the default
                            // and is omitted.
                            if (flag)
                            {
                                TODXNodePropertyDeclaration declaration7 = new TODXNodePropertyDeclaration {
                                    IdentifierValue = flag ? "true" : "false",
                                    Name = info.Name
                                };
                                if (str3.PropertyList == null)
                                {
                                    str3.PropertyList = new TList<TODXNodePropertyDeclaration>();
                                }
                                str3.PropertyList.Add(declaration7);
                            }
                        }
                        else
                        {
                            string str;
                            if (info.FieldType == typeof(string))
                            {
                                // A null string is omitted; an empty string is still written.
                                object val = info.GetValue(super);
                                if (val != null)
                                {
                                    str = Convert.ToString(val);
                                    if (str != null)
                                    {
                                        TODXNodePropertyDeclaration declaration8 = new TODXNodePropertyDeclaration {
                                            StringValue = str,
                                            Name = info.Name
                                        };
                                        if (str3.PropertyList == null)
                                        {
                                            str3.PropertyList = new TList<TODXNodePropertyDeclaration>();
                                        }
                                        str3.PropertyList.Add(declaration8);
                                    }
                                }
                            }
                            else
                            {
                                DateTime time;
                                if (info.FieldType == typeof(DateTime))
                                {
                                    time = Convert.ToDateTime(info.GetValue(super));
                                    // new DateTime() is the default value (DateTime.MinValue), so
                                    // only non-default dates are written, as invariant-culture
                                    // text.
                                    if (time != new DateTime())
                                    {
                                        TODXNodePropertyDeclaration declaration9 = new TODXNodePropertyDeclaration {
                                            StringValue = time.ToString(CultureInfo.InvariantCulture),
                                            Name = info.Name
                                        };
                                        if (str3.PropertyList == null)
                                        {
                                            str3.PropertyList = new TList<TODXNodePropertyDeclaration>();
                                        }
                                        str3.PropertyList.Add(declaration9);
                                    }
                                }
                                else if (info.FieldType == typeof(TVector2D))
                                {
                                    // The vector and colour types are written through their
                                    // ToString text, and only when IsZero reports false.
                                    TVector2D erd = (TVector2D) info.GetValue(super);
                                    if (!erd.IsZero())
                                    {
                                        TODXNodePropertyDeclaration declaration10 = new TODXNodePropertyDeclaration {
                                            StringValue = erd.ToString(),
                                            Name = info.Name
                                        };
                                        if (str3.PropertyList == null)
                                        {
                                            str3.PropertyList = new TList<TODXNodePropertyDeclaration>();
                                        }
                                        str3.PropertyList.Add(declaration10);
                                    }
                                }
                                else if (info.FieldType == typeof(TColor))
                                {
                                    TColor erd4 = (TColor) info.GetValue(super);
                                    if (!erd4.IsZero())
                                    {
                                        TODXNodePropertyDeclaration declaration11 = new TODXNodePropertyDeclaration {
                                            StringValue = erd4.ToString(),
                                            Name = info.Name
                                        };
                                        if (str3.PropertyList == null)
                                        {
                                            str3.PropertyList = new TList<TODXNodePropertyDeclaration>();
                                        }
                                        str3.PropertyList.Add(declaration11);
                                    }
                                }
                                else if (info.FieldType.IsArray)
                                {
                                    // Any array field is read as a byte[] and written as Base64,
                                    // so a 3-byte array {1, 2, 3} becomes "AQID".
                                    byte[] buffer = (byte[]) info.GetValue(super);
                                    if (buffer != null)
                                    {
                                        TODXNodePropertyDeclaration declaration = new TODXNodePropertyDeclaration {
                                            StringValue = Convert.ToBase64String(buffer),
                                            Name = info.Name
                                        };
                                        if (str3.PropertyList == null)
                                        {
                                            str3.PropertyList = new TList<TODXNodePropertyDeclaration>();
                                        }
                                        str3.PropertyList.Add(declaration);
                                    }
                                }
                                else if ((info.FieldType.Name == "TList`1") && info.FieldType.IsGenericType)
                                {
                                    System.Collections.IEnumerable enumerable = info.GetValue(super) as System.Collections.IEnumerable;
                                    if (enumerable != null)
                                    {
                                        // A TList<int> is written as one string through
                                        // THelperIntList instead of as nodes.
                                        if (typeData.GetGenericTypeOfList(info) == typeof(int))
                                        {
                                            TODXNodePropertyDeclaration declaration12 = new TODXNodePropertyDeclaration {
                                                Name = info.Name,
                                                StringValue = THelperIntList.ConvertToString(enumerable as TList<int>)
                                            };
                                            if (str3.PropertyList == null)
                                            {
                                                str3.PropertyList = new TList<TODXNodePropertyDeclaration>();
                                            }
                                            str3.PropertyList.Add(declaration12);
                                        }
                                        else
                                        {
                                            // Each element is saved first, so that doneDico holds
                                            // a declaration for every unnamed element when the
                                            // list property is built below.
                                            foreach (TSuper super2 in enumerable)
                                            {
                                                TList<TSuper> objectListToSave2 = new TList<TSuper>();
                                                objectListToSave2.Add(super2);
                                                this.Save(objectListToSave2, doneDico);
                                            }
                                            TODXNodePropertyDeclaration declaration13 = new TODXNodePropertyDeclaration {
                                                ODXNodeObjectListValue = new TList<TODXNodeObject>(),
                                                Name = info.Name
                                            };
                                            if (str3.PropertyList == null)
                                            {
                                                str3.PropertyList = new TList<TODXNodePropertyDeclaration>();
                                            }
                                            str3.PropertyList.Add(declaration13);
                                            foreach (TSuper super3 in enumerable)
                                            {
                                                // Named elements become references by name. Any
                                                // other element is written as the declaration stored
                                                // for it in doneDico, whether that declaration
                                                // carries a generated name or none.
                                                if (super3.ODXName() != null)
                                                {
                                                    TODXNodeObjectReference item = new TODXNodeObjectReference(super3.ODXName());
                                                    declaration13.ODXNodeObjectListValue.Add(item);
                                                }
                                                else
                                                {
                                                    declaration13.ODXNodeObjectListValue.Add(doneDico[super3]);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    TSuper value = info.GetValue(super) as TSuper;
                                    if (value != null)
                                    {
                                        // A single reference to a named object is written as its
                                        // name only; the referenced object itself is not
                                        // serialized here.
                                        if (value.ODXName() != null)
                                        {
                                            TODXNodePropertyDeclaration declaration14 = new TODXNodePropertyDeclaration {
                                                IdentifierValue = value.ODXName(),
                                                Name = info.Name
                                            };
                                            if (str3.PropertyList == null)
                                            {
                                                str3.PropertyList = new TList<TODXNodePropertyDeclaration>();
                                            }
                                            str3.PropertyList.Add(declaration14);
                                        }
                                        else if (list2.Contains(value))
                                        {
                                            // A reference to an object that was given a generated
                                            // name is written as that name, in the form
                                            // "__internal_" followed by its index.
                                            TODXNodePropertyDeclaration declaration15 = new TODXNodePropertyDeclaration {
                                                IdentifierValue = "__internal_" + list2.IndexOf(value),
                                                Name = info.Name
                                            };
                                            if (str3.PropertyList == null)
                                            {
                                                str3.PropertyList = new TList<TODXNodePropertyDeclaration>();
                                            }
                                            str3.PropertyList.Add(declaration15);
                                        }
                                        else
                                        {
                                            // Any other referenced object is saved recursively and
                                            // its declaration is embedded inline in this property.
                                            TList<TSuper> erd6 = new TList<TSuper>();
                                            erd6.Add(value);
                                            this.Save(erd6, doneDico);
                                            TODXNodePropertyDeclaration declaration16 = new TODXNodePropertyDeclaration {
                                                ODXNodeObjectDeclarationValue = doneDico[value] as TODXNodeObjectDeclaration,
                                                Name = info.Name
                                            };
                                            if (str3.PropertyList == null)
                                            {
                                                str3.PropertyList = new TList<TODXNodePropertyDeclaration>();
                                            }
                                            str3.PropertyList.Add(declaration16);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the roots' declarations in input order, then every other declaration that
        /// carries a name, such as named list elements. Objects referenced from several places are
        /// therefore written once at top level and pointed to by name elsewhere.
        /// </summary>
        public TList<TODXNodeObject> Save(TList<TSuper> list)
        {
            TDictionary<TSuper, TODXNodeObject> doneDico = new TDictionary<TSuper, TODXNodeObject>();
            this.Save(list, doneDico);
            TList<TODXNodeObject> list2 = new TList<TODXNodeObject>();
            foreach (TSuper super in list)
            {
                list2.Add(doneDico[super]);
            }
            foreach (TSuper super2 in doneDico.Keys)
            {
                // list.Contains keeps a named root from being listed twice, because roots were
                // already added above.
                if ((doneDico[super2] is TODXNodeObjectDeclarationWithName) && !list.Contains(super2))
                {
                    list2.Add(doneDico[super2]);
                }
            }
            return list2;
        }

        public string SerializeObjectToString(TSuper obj)
        {
            // Uses a TODXSerializer built on the singleton as the default encoder.
            return this.SerializeObjectToString(obj, new TODXSerializer(GetSingleton(), false));
        }

        public string SerializeObjectToString(TSuper obj, TODXEncoder odxEncoder)
        {
            TList<TSuper> list = new TList<TSuper>();
            list.Add(obj);
            return this.SerializeObjectListToString(list, odxEncoder);
        }

        public string SerializeObjectListToString(TList<TODXNodeObject> list)
        {
            return this.SerializeObjectListToString(list, new TODXSerializer(GetSingleton(), false));
        }

        public string SerializeObjectListToString(TList<TODXNodeObject> list, TODXEncoder odxEncoder)
        {
            // Encoding only turns nodes into text; the nodes must already have been built by Save.
            string str = odxEncoder.Encode(list);
            return str;
        }

        public string SerializeObjectListToString(TList<TSuper> list)
        {
            return this.SerializeObjectListToString(list, new TODXSerializer(GetSingleton(), false));
        }

        /// <summary>
        /// Copies the typed list into a TList&lt;TSuper&gt; so the non-generic overload, which
        /// calls Save, can be used.
        /// </summary>
        public string SerializeObjectListToString<T>(TList<T> list, TODXEncoder odxEncoder) where T: TSuper
        {
            TList<TSuper> list2 = new TList<TSuper>(list.Count);
            foreach (T local in list)
            {
                list2.Add(local);
            }
            return this.SerializeObjectListToString(list2, odxEncoder);
        }

        public string SerializeObjectListToString(TList<TSuper> list, TODXEncoder odxEncoder)
        {
            // Save runs on GetSingleton(), which is this instance unless another TODX has been
            // constructed since.
            TList<TODXNodeObject> list2 = GetSingleton().Save(list);
            return this.SerializeObjectListToString(list2, odxEncoder);
        }

        /// <summary>
        /// Takes a fast serializer from the cache, serializes a one-object list and returns the
        /// serializer to the cache. Each call needs its own serializer for the whole operation,
        /// which is why it is only returned after use.
        /// </summary>
        public string SerializeFastToBase64(TSuper obj)
        {
            TList<TSuper> list = new TList<TSuper>();
            list.Add(obj);
            TODXFastSerializer fastSerializer = TODXFastSerializer.CreateOrGetFromCache(this);
            string str = fastSerializer.Serialize(list);
            TODXFastSerializer.AddToCache(fastSerializer);
            return str;
        }

        /// <summary>
        /// Only the first deserialized object is returned, and the as-cast yields null when that
        /// object is not a T.
        /// </summary>
        public T DeSerializeFastFromBase64<T>(string input) where T: TSuper
        {
            TODXFastSerializer fastSerializer = TODXFastSerializer.CreateOrGetFromCache(this);
            TList<TSuper> list = fastSerializer.Deserialize(input);
            TODXFastSerializer.AddToCache(fastSerializer);
            return (T) (list[0] as T);
        }

        public byte[] SerializeFastBinary(TSuper obj)
        {
            int num;
            return this.SerializeFastBinary(obj, null, out num);
        }

        /// <summary>
        /// bufferOrNull is passed on to the serializer, and length receives the value the
        /// serializer reports, so callers should use length rather than the array's Length.
        /// </summary>
        public byte[] SerializeFastBinary(TSuper obj, byte[] bufferOrNull, out int length)
        {
            TODXFastSerializer fastSerializer = TODXFastSerializer.CreateOrGetFromCache(this);
            byte[] buffer = fastSerializer.SerializeBinary(obj, bufferOrNull, out length);
            TODXFastSerializer.AddToCache(fastSerializer);
            return buffer;
        }

        /// <summary>
        /// Deserialized objects are placed into the caller's list rather than a new one.
        /// </summary>
        public void DeserializeFastBinary(byte[] input, int length, TList<TSuper> list)
        {
            TODXFastSerializer fastSerializer = TODXFastSerializer.CreateOrGetFromCache(this);
            fastSerializer.DeserializeBinary(input, length, list);
            TODXFastSerializer.AddToCache(fastSerializer);
        }

        public TList<TSuper> DeserializeFastBinary(byte[] input, int length)
        {
            TODXFastSerializer fastSerializer = TODXFastSerializer.CreateOrGetFromCache(this);
            TList<TSuper> list = fastSerializer.DeserializeBinary(input, length);
            TODXFastSerializer.AddToCache(fastSerializer);
            return list;
        }

        public TList<TSuper> DeserializeFastBinary(byte[] input)
        {
            // Treats the whole array as input, with length equal to input.Length.
            return this.DeserializeFastBinary(input, input.Length);
        }

        public T DeserializeFastBinary<T>(byte[] input, int length) where T: TSuper
        {
            TODXFastSerializer fastSerializer = TODXFastSerializer.CreateOrGetFromCache(this);
            TList<TSuper> list = fastSerializer.DeserializeBinary(input, length);
            TODXFastSerializer.AddToCache(fastSerializer);
            // As in DeSerializeFastFromBase64, only the first object is returned, and it is null
            // when it is not a T.
            return (T) (list[0] as T);
        }

        public T DeserializeFastBinary<T>(byte[] input) where T: TSuper
        {
            return this.DeserializeFastBinary<T>(input, input.Length);
        }

        /// <summary>
        /// Verbose counterpart of SerializeFastBinary. The wrappers below only wrap a single object
        /// in a list and fill in a null buffer or the capacity before reaching the verbose
        /// serializer.
        /// </summary>
        public byte[] SerializeVerboseBinary(TSuper obj)
        {
            int num;
            return this.SerializeVerboseBinary(obj, null, out num);
        }

        /// <summary>
        /// capacity is passed to the serializer's SerializeBinary overload that accepts it.
        /// </summary>
        public byte[] SerializeVerboseBinary(TSuper obj, int capacity)
        {
            int num;
            return this.SerializeVerboseBinary(obj, null, capacity, out num);
        }

        public byte[] SerializeVerboseBinary(TList<TSuper> list)
        {
            int num;
            return this.SerializeVerboseBinary(list, null, out num);
        }

        public byte[] SerializeVerboseBinary(TList<TSuper> list, int capacity)
        {
            int num;
            return this.SerializeVerboseBinary(list, null, capacity, out num);
        }

        public byte[] SerializeVerboseBinary(TList<TSuper> list, byte[] bufferOrNull, out int length)
        {
            TODXVerboseSerializer verboseSerializer = TODXVerboseSerializer.CreateOrGetFromCache(this);
            // The serializer is returned to the cache only after SerializeBinary has produced the
            // buffer and the length.
            byte[] buffer = verboseSerializer.SerializeBinary(list, bufferOrNull, out length);
            TODXVerboseSerializer.AddToCache(verboseSerializer);
            return buffer;
        }

        public byte[] SerializeVerboseBinary(TList<TSuper> list, byte[] bufferOrNull, int capacity, out int length)
        {
            TODXVerboseSerializer verboseSerializer = TODXVerboseSerializer.CreateOrGetFromCache(this);
            byte[] buffer = verboseSerializer.SerializeBinary(list, bufferOrNull, capacity, out length);
            TODXVerboseSerializer.AddToCache(verboseSerializer);
            return buffer;
        }

        public byte[] SerializeVerboseBinary(TSuper obj, byte[] bufferOrNull, out int length)
        {
            TList<TSuper> list = new TList<TSuper>();
            list.Add(obj);
            TODXVerboseSerializer verboseSerializer = TODXVerboseSerializer.CreateOrGetFromCache(this);
            byte[] buffer = verboseSerializer.SerializeBinary(list, bufferOrNull, out length);
            TODXVerboseSerializer.AddToCache(verboseSerializer);
            return buffer;
        }

        public byte[] SerializeVerboseBinary(TSuper obj, byte[] bufferOrNull, int capacity, out int length)
        {
            TList<TSuper> list = new TList<TSuper>();
            list.Add(obj);
            TODXVerboseSerializer verboseSerializer = TODXVerboseSerializer.CreateOrGetFromCache(this);
            byte[] buffer = verboseSerializer.SerializeBinary(list, bufferOrNull, capacity, out length);
            TODXVerboseSerializer.AddToCache(verboseSerializer);
            return buffer;
        }

        public T DeserializeVerboseBinary<T>(byte[] input) where T: TSuper
        {
            return this.DeserializeVerboseBinary<T>(input, input.Length);
        }

        public T DeserializeVerboseBinary<T>(byte[] input, int length) where T: TSuper
        {
            TODXVerboseSerializer verboseSerializer = TODXVerboseSerializer.CreateOrGetFromCache(this);
            TList<TSuper> list = verboseSerializer.DeserializeBinary(input, length);
            TODXVerboseSerializer.AddToCache(verboseSerializer);
            // Returns only the first deserialized object, null if it is not a T.
            return (T) (list[0] as T);
        }

        public TList<TSuper> DeserializeVerboseBinary(byte[] input, int length)
        {
            TODXVerboseSerializer verboseSerializer = TODXVerboseSerializer.CreateOrGetFromCache(this);
            TList<TSuper> list = verboseSerializer.DeserializeBinary(input, length);
            TODXVerboseSerializer.AddToCache(verboseSerializer);
            return list;
        }

        /// <summary>
        /// Counts one hit per type for every unnamed object reached, once even when it is shared or
        /// in a cycle, and does not descend into named objects, since those are written by
        /// reference.
        /// </summary>
        private void Analyze(TSuper super, TDicoHitCounter<string> dico, TSet<TSuper> done)
        {
            if ((super.ODXName() == null) && done.Add(super))
            {
                dico.Hit(super.GetType().Name, 1.0);
                TODXTypeData typeData = this.GetTypeData(super.GetType());
                foreach (FieldInfo info in typeData.FieldInfoArray)
                {
                    object obj2 = info.GetValue(super);
                    if ((obj2 != null) && info.FieldType.IsClass)
                    {
                        // Only fields typed as TSuper, a subclass of it, or a generic TList are
                        // followed; other class fields are not entered.
                        if (((info.FieldType == typeof(TSuper)) || info.FieldType.IsSubclassOf(typeof(TSuper))) || ((info.FieldType.Name == "TList`1") && info.FieldType.IsGenericType))
                        {
                            if ((info.FieldType.Name == "TList`1") && info.FieldType.IsGenericType)
                            {
                                System.Collections.IEnumerable enumerable = obj2 as System.Collections.IEnumerable;
                                // A TList<int> holds numbers, not objects, so it is not walked.
                                if ((enumerable != null) && (typeData.GetGenericTypeOfList(info) != typeof(int)))
                                {
                                    foreach (TSuper super2 in enumerable)
                                    {
                                        this.Analyze(super2, dico, done);
                                    }
                                }
                            }
                            else
                            {
                                this.Analyze(obj2 as TSuper, dico, done);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts, per type name, the unnamed objects reachable from the given roots. One done set
        /// is shared across all roots, so an object reachable from several roots is counted once.
        /// </summary>
        public TDicoHitCounter<string> Analyze(TList<TSuper> list)
        {
            TDicoHitCounter<string> dico = new TDicoHitCounter<string>(false, false);
            TSet<TSuper> done = new TSet<TSuper>();
            foreach (TSuper super in list)
            {
                this.Analyze(super, dico, done);
            }
            return dico;
        }

        /// <summary>
        /// Returns null for a null input. Otherwise it looks up the type data of the object's
        /// runtime type, not of T, and lets it produce the copy.
        /// </summary>
        public T CloneAndReplaceNamedObjects<T>(T obj) where T: TSuper
        {
            if (obj != null)
            {
                TODXTypeData typeData = this.GetTypeData(obj.GetType());
                return typeData.CloneAndReplaceNamedObjects<T>(this, obj);
            }
            return default(T);
        }

        /// <summary>
        /// Returns null for a null input. Otherwise it uses the type data of the object's runtime
        /// type, so a subclass is copied with all of its own fields.
        /// </summary>
        public T Clone<T>(T obj) where T: TSuper
        {
            if (obj != null)
            {
                TODXTypeData typeData = this.GetTypeData(obj.GetType());
                return typeData.Clone<T>(this, obj);
            }
            return default(T);
        }

        /// <summary>
        /// Returns null for a null list. Otherwise it clones each element in order, so the result
        /// has the same length and order.
        /// </summary>
        public TList<T> CloneList<T>(TList<T> list) where T: TSuper
        {
            if (list == null)
            {
                return null;
            }
            TList<T> list2 = new TList<T>();
            foreach (T local in list)
            {
                list2.Add(this.Clone<T>(local));
            }
            return list2;
        }

        /// <summary>
        /// The same reference, including two nulls, counts as clones. A single null or a length
        /// difference does not. Otherwise elements are compared pairwise by position with
        /// AreClones.
        /// </summary>
        public bool AreCloneList<T>(TList<T> list1, TList<T> list2) where T: TSuper
        {
            if (list1 == list2)
            {
                return true;
            }
            if ((list1 == null) || (list2 == null))
            {
                return false;
            }
            if (list2.Count != list1.Count)
            {
                return false;
            }
            for (int i = 0; i < list1.Count; i++)
            {
                if (!this.AreClones(list1[i], list2[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Both objects must be non-null and have exactly the same runtime type; a subclass
        /// instance never matches its base. Two nulls and a null paired with a non-null object both
        /// give false. The field comparison is left to the type data.
        /// </summary>
        public bool AreClones(TSuper oT, TSuper oU)
        {
            if ((oT == null) && (oU != null))
            {
                return false;
            }
            if ((oT != null) && (oU == null))
            {
                return false;
            }
            if ((oT != null) && (oU != null))
            {
                if (oT.GetType() == oU.GetType())
                {
                    TODXTypeData typeData = this.GetTypeData(oT.GetType());
                    return typeData.AreClones(this, oT, oU);
                }
                return false;
            }
            return false;
        }
    }
}
