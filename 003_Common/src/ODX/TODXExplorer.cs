using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Generic = Common.Generic;

using System.Collections;

namespace Common.ODX
{
    /// <summary>
    /// Permet la visite de objets dans la base de données ODX
    /// </summary>
    public class TODXExplorer : TSuper
    {
        public TODXExplorer()
        {
        }


        /// <summary>
        /// Visite en profondeur a partir d'une racine l'ensemble des objects héritant de TSuper
        /// </summary>
        /// <param name="root">La racine</param>
        /// <returns>Enumerable des objets visités</returns>
        public IEnumerable<TSuper> DeepExplore(TSuper root)
        {
            // An explicit stack avoids deep recursion; items come out last-pushed first, so
            // children are visited in reverse field order.
            Generic.TStack<TSuper> stack = new Generic.TStack<TSuper>();
            stack.Push(root);

            while (stack.Count > 0)
            {
                TSuper item = stack.Pop();
                // Unregistered types are neither returned nor descended into, which cuts off their
                // whole subtree.
                if (!TODX.GetSingleton().IsTypeRegistered(item.GetType()))
                    continue;

                yield return item;

                TODXTypeData data = TODX.GetSingleton().GetTypeData(item.GetType());
                for (int i = 0; i < data.FieldInfoArray.Length; i++)
                {
                    FieldInfo fieldInfo = data.FieldInfoArray[i];

                    // Arrays and strings are never descended; only class-typed fields are
                    // candidates.
                    if (!fieldInfo.FieldType.IsArray && (fieldInfo.FieldType != typeof(string)) && fieldInfo.FieldType.IsClass)
                    {
                        // TList fields are detected by generic type name; lists of int are skipped
                        // since their items are not TSuper.
                        if (fieldInfo.FieldType.Name == "TList`1" && fieldInfo.FieldType.IsGenericType)
                        {
                            IEnumerable list = fieldInfo.GetValue(item) as IEnumerable;
                            if (list != null && data.GetGenericTypeOfList(fieldInfo) != typeof(int))
                            {
                                foreach (object obj in list)
                                {
                                    // Items that are not TSuper are pushed as null, and popping a
                                    // null makes GetType throw.
                                    stack.Push(obj as TSuper);
                                }
                            }
                        }
                        else
                        {
                            // Fields of a class type not derived from TSuper come back null and
                            // are skipped.
                            TSuper childItem = fieldInfo.GetValue(item) as TSuper;
                            if (childItem != null)
                            {
                                stack.Push(childItem);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Visite en profondeur objets remplissants certaines conditions
        /// </summary>
        /// <typeparam name="T">Type heritant de ODXConstraintAttribute</typeparam>
        /// <param name="root">La racine</param>
        /// <returns>Enumerable de TPair d'objets ODXSuper et de leur champs remplissants la contrainte</returns>
        public IEnumerable<Generic.TPair<TSuper, FieldInfo>> DeepExploreConstraint<T>(TSuper root) where T : ODXConstraintAttribute
        {
            Generic.TStack<TSuper> stack = new Generic.TStack<TSuper>();
            stack.Push(root);

            while (stack.Count > 0)
            {
                TSuper item = stack.Pop();
                // Unlike DeepExplore, there is no registration check, so the type data of every
                // visited object must be available.
                TODXTypeData data = TODX.GetSingleton().GetTypeData(item.GetType());

                for (int i = 0; i < data.FieldInfoArray.Length; i++)
                {
                    FieldInfo fieldInfo = data.FieldInfoArray[i];
                    ODXConstraintAttribute att = data.GetConstraint(fieldInfo.Name);

                    // A field with no constraint gives a null attribute, which the is test
                    // rejects; subclasses of T match as well.
                    if (att is T)
                    {
                        // Yields happen before children are pushed, so pairs for one object come
                        // out in field order before any of its children.
                        yield return new Generic.TPair<TSuper, FieldInfo>(item, fieldInfo);
                    }

                    // test pour le parcours de structure en profondeur
                    if (!fieldInfo.FieldType.IsArray && (fieldInfo.FieldType != typeof(string)) && fieldInfo.FieldType.IsClass)
                    {
                        if (fieldInfo.FieldType.Name == "TList`1" && fieldInfo.FieldType.IsGenericType)
                        {
                            IEnumerable value = fieldInfo.GetValue(item) as IEnumerable;

                            if (value != null && data.GetGenericTypeOfList(fieldInfo) != typeof(int))
                            {
                                foreach (object obj in value)
                                {
                                    // A list item that is not TSuper is pushed as null and fails
                                    // on the next pop.
                                    stack.Push(obj as TSuper);
                                }
                            }
                        }
                        else
                        {
                            // Parcours de structure en profondeur, on empile les objets enfants s'il en existe, attention ceci conduit 
                            // a un parcours par chemin et non sur la structure global. 
                            TSuper nextItem = fieldInfo.GetValue(item) as TSuper;
                            if (nextItem != null)
                            {
                                stack.Push(nextItem);
                            }
                        }
                    }
                }
            }
        }

    }
}
