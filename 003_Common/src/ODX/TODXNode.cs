/*
 * Defines the base node of a parsed ODX description and the name lookup its subclasses share.
 * Nodes are processed in three passes, Preload, CreateObjects and FillObjects. The default bodies
 * of these passes do nothing or return null, so a subclass overrides only the passes it needs.
 */
using System;
using Common.Generic;
using Common.Base;

namespace Common.ODX
{
    public abstract class TODXNode : TSuper
    {
        public TODXNode()
            : base()
        {
            return;
        }

        internal virtual void Preload(
            string currentNameSpace,
            TDictionary<TString, string> typesToLoad,
            TList<string> namesToLoad)
        {
            return;
        }
        internal virtual void CreateObjects(TODX odx, string currentNameSpace, TDictionary<TODXNode, TSuper> createdObjects, TDictionary<TString, TSuper> namedObjects)
        {
            return;
        }

        /// <returns>Else null if there is an error and if errorList is set</returns>
        internal virtual TSuper FillObjects(
            TODX odx,
            string currentNameSpace,
            TDictionary<TODXNode, TSuper> createdObjects,
            TDictionary<TString,
                TSuper> namedObjects,
            TList<String> errorList)
        {
            // INTERFACE
            return null;
        }

        /// <summary>
        /// Resolves an identifier in steps. The ODX database is checked first with the identifier
        /// as given. A name starting with '/' is then looked up as-is in namedObjects. Any other
        /// name is tried under currentNameSpace, then under each enclosing namespace. Example: from
        /// "/a/b", "x" tries "/a/b/x", "/a/x" and "/x", then stops with null. The identifier must
        /// be non-empty unless the database has it, since its first character is read.
        /// </summary>
        protected TSuper FindNamedObject_IFP(TODX odx, string identifier,
            string currentNameSpace, TDictionary<TString, TSuper> namedObjects)
        {
            TSuper reference = null;

            if (odx.ODXDatabase.HasObject(identifier))
            {
                reference = odx.ODXDatabase.GetObject(identifier);
            }
            else
                if (identifier[0] == '/')
                {
                    if (namedObjects.ContainsKey(identifier))
                    {
                        reference = namedObjects[identifier];
                    }
                }
                else
                {
                    string ns = currentNameSpace;

                    while ((null != ns) && (null == reference))
                    {
                        string tryName = ns + "/" + identifier;

                        if (namedObjects.ContainsKey(tryName))
                        {
                            reference = namedObjects[tryName];
                        }
                        else
                        {
                            int idx = ns.LastIndexOf('/');

                            // A leading '/' as the only separator leads to the root namespace
                            // next; a namespace with no '/' ends the search.
                            if (idx > 0)
                            {
                                ns = ns.Substring(0, idx);
                            }
                            else
                            if (idx == 0)
                            {
                                ns = "";
                            }
                            else
                            {
                                ns = null;
                            }
                        }
                    }
                }

            return reference;
        }
    }
}
