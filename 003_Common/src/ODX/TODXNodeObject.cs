/*
 * Declares the object nodes of a parsed ODX description and their part in the three passes. Named
 * and unnamed declarations collect type names in Preload, create an instance and record it by node
 * in createdObjects in CreateObjects, and fill its properties in FillObjects. Only the named kind
 * also registers its full path in namedObjects and nests its properties under that path. A
 * reference node acts only in FillObjects, resolving its name through FindNamedObject_IFP, so
 * CreateObjects must run over the whole tree before any FillObjects call.
 */
using System;
using Common.Generic;
using Common.Base;

namespace Common.ODX
{
    public abstract class TODXNodeObject : TODXNode
    {
        public TODXNodeObject()
            : base()
        {
            return;
        }
    }

	public abstract class TODXNodeObjectDeclaration : TODXNodeObject
	{
		public string TypeName;
        public TList<TODXNodePropertyDeclaration> PropertyList;

		public TODXNodeObjectDeclaration()
			: base()
		{
            PropertyList = new TList<TODXNodePropertyDeclaration>();
		}
	}

    public class TODXNodeObjectDeclarationWithName : TODXNodeObjectDeclaration
    {
		public string Name;

        public TODXNodeObjectDeclarationWithName()
            : base()
        {
        }

        internal override void Preload(
            string currentNameSpace, 
            TDictionary<TString, string> typesToLoad,
            TList<string> namesToLoad)
        {
            // typesToLoad acts as a set keyed by type name, so a type that appears many times is
            // recorded once.
            typesToLoad[this.TypeName] = this.TypeName;
            namesToLoad.Add(currentNameSpace + "/" + this.Name);

            foreach (TODXNodePropertyDeclaration property in this.PropertyList)
		    {
                // Properties are preloaded inside this object's path, the same namespace that
                // CreateObjects and FillObjects pass down.
                property.Preload(currentNameSpace + "/" + this.Name, typesToLoad, namesToLoad);
            }
            return;
        }
        internal override void CreateObjects(TODX odx, string currentNameSpace, TDictionary<TODXNode,
            TSuper> createdObjects, TDictionary<TString, TSuper> namedObjects)
        {
            TODXTypeData typeData = odx.GetTypeData(this.TypeName);

            TSuper newImpl = typeData.CreateObject<TSuper>(true);
            
            // Both maps are written by key assignment, so a second declaration with the same full
            // name replaces the first in namedObjects without an error.
            createdObjects[this] = newImpl;
            namedObjects[currentNameSpace + "/" + this.Name] = newImpl;

            foreach (TODXNodePropertyDeclaration propertyDeclaration in this.PropertyList)
            {
                propertyDeclaration.CreateObjects(
                    odx,
                    currentNameSpace + "/" + this.Name,
                    createdObjects,
                    namedObjects);
            }

            return;
        }
        internal override TSuper FillObjects(TODX odx, 
            string currentNameSpace,
            TDictionary<TODXNode, TSuper> createdObjects, 
            TDictionary<TString, TSuper> namedObjects,
            TList<String> errorList)
        {
            // Relies on the entry that CreateObjects stored for this node.
            TSuper objectFilled = createdObjects[this];

            TDictionary<TString, string> isSet = new TDictionary<TString, string>();

            foreach (TODXNodePropertyDeclaration propertyDeclaration in this.PropertyList)
            {
                // A repeated property name is reported in errorList but is still passed to Fill,
                // and the object is still returned.
                if (isSet.ContainsKey(propertyDeclaration.Name))
                {
                    errorList.Add("PROPERTY " + propertyDeclaration.Name + " SET TWICE");
                }

                isSet[propertyDeclaration.Name] = propertyDeclaration.Name;

                propertyDeclaration.Fill(
                    objectFilled, 
                    odx,
                    currentNameSpace + "/" + this.Name,
                    createdObjects,
                    namedObjects,
                    errorList);
            }

            return objectFilled;
        }
    }
    public class TODXNodeObjectDeclarationWithoutName : TODXNodeObjectDeclaration
    {
        public TODXNodeObjectDeclarationWithoutName()
            : base()
        {
        }
        /// <summary>
        /// Unnamed objects add no name and open no namespace; their properties stay in the
        /// enclosing one.
        /// </summary>
        internal override void Preload(
            string currentNameSpace,
            TDictionary<TString, string> typesToLoad,
            TList<string> namesToLoad)
        {
            typesToLoad[this.TypeName] = this.TypeName;

            foreach (TODXNodePropertyDeclaration property in this.PropertyList)
            {
                property.Preload(currentNameSpace, typesToLoad, namesToLoad);
            }
        }
        internal override void CreateObjects(TODX odx, string currentNameSpace, TDictionary<TODXNode, TSuper> createdObjects, TDictionary<TString, TSuper> namedObjects)
        {
            TODXTypeData typeData = odx.GetTypeData(this.TypeName);

            TSuper newImpl = typeData.CreateObject<TSuper>(true);

            // Recorded by node only, so no other declaration can refer to this object by name.
            createdObjects[this] = newImpl;

            foreach (TODXNodePropertyDeclaration propertyDeclaration in this.PropertyList)
            {
                propertyDeclaration.CreateObjects(
                    odx,
                    currentNameSpace,
                    createdObjects,
                    namedObjects);
            }

            return;
        }
        internal override TSuper FillObjects(TODX odx,
            string currentNameSpace,
            TDictionary<TODXNode, TSuper> createdObjects,
            TDictionary<TString, TSuper> namedObjects,
            TList<String> errorList)
        {
            TSuper objectFilled = createdObjects[this];

            TDictionary<TString, string> isSet = new TDictionary<TString, string>();

            foreach (TODXNodePropertyDeclaration propertyDeclaration in this.PropertyList)
            {
                // Same duplicate-name check as the named form, with properties filled in the
                // enclosing namespace.
                if (isSet.ContainsKey(propertyDeclaration.Name))
                {
                    errorList.Add("PROPERTY " + propertyDeclaration.Name + " SET TWICE");
                }

                isSet[propertyDeclaration.Name] = propertyDeclaration.Name;

                propertyDeclaration.Fill(
                    objectFilled,
                    odx,
                    currentNameSpace,
                    createdObjects,
                    namedObjects,
                    errorList);
            }

            return objectFilled;
        }
    }

	public class TODXNodeObjectReference : TODXNodeObject
	{
		public string Name;

		public TODXNodeObjectReference(
			string name)
			: base()
		{
			this.Name = name;
		}

        internal override TSuper FillObjects(TODX odx,
            string currentNameSpace,
            TDictionary<TODXNode, TSuper> createdObjects,
            TDictionary<TString, TSuper> namedObjects,
            TList<String> errorList)
        {
            // The name is looked up relative to the namespace of the enclosing declaration, as the
            // caller passes it down.
            TSuper reference = FindNamedObject_IFP(odx, this.Name, currentNameSpace, namedObjects);

            // On failure the error is recorded and null is returned, so callers must check the
            // result or errorList.
            if (null == reference)
            {
                errorList.Add("OBJECT WITH NAME " + this.Name  + " NOT FOUND");
            }

            return reference;
        }
    }
}
