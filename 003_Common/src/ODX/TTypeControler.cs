/*
 * Registers types under named categories and tells whether an object's exact runtime type was
 * registered. The check uses GetType(), so a subclass of a registered type does not match.
 */
using System;
using Common.Generic;
using Common.Base;

namespace Common.ODX
{
    public class TTypeControler<T> : TAbstractTypeControler
        where T : TSuper
    {
        public TTypeControler()
        {
        }

        public void AddType(string category, Type type)
        {
            // A category's type list is created the first time that category is seen.
            if (!m_CategoryList.Contains(category))
            {
                m_CategoryList.Add(category);
                m_CategoryContentDico[category] = new TList<Type>();
            }

            m_AllowedTypeSet.Add(type);
            m_CategoryContentDico[category].Add(type);

            // The type's TODXTypeData is looked up through the ODX singleton as soon as the type
            // is registered.
            TODX odx = TODX.GetSingleton();
            TODXTypeData testTypeData = odx.GetTypeData(type);
        }

        public bool IsTypeAvailable(T obj)
        {
            return m_AllowedTypeSet.Contains(obj.GetType());
        }

        public new T CreateObject(Type type)
        {
            return CreateObject<T>(type);
        }
    }
}
