/*
 * Static relay for building skill order trees. Init stores three delegates, and CreateOrderTree,
 * CreateCancelOrderTree and ClearCache only invoke them, passing the resource loader as the
 * IGetI18NValue argument. Init must run before the others, since invoking a delegate field that is
 * still null throws NullReferenceException.
 */
using Client.Misc;
using Common.Avatar;
using Common.Delaunay;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.ODX;
using Common.Unit;
using Common.World;
using Loader;
using Message.Ressource;
using Player.OrderTree;
using System;

namespace Player
{
    public class THelperSkill : TSuper
    {
        /// <summary>
        /// Called with the loader, the arcade flag, the skill and the trees already built in the
        /// current pass; it returns the tree for that skill.
        /// </summary>
        static private Func<IGetI18NValue, bool, TSkill, TList<TOrderTree>, TOrderTree> m_Func;
        static private Func<IGetI18NValue, bool, TSkill, TList<TOrderTree>, TOrderTree> m_FuncCancel;
        static private Action m_ActionClear;

        public THelperSkill() { }

        public static void Init(Func<IGetI18NValue, bool, TSkill, TList<TOrderTree>, TOrderTree> func, Func<IGetI18NValue, bool, TSkill, TList<TOrderTree>, TOrderTree> funcCancel, 
            Action actionClear)
        {
            m_Func = func;
            m_FuncCancel = funcCancel;
            m_ActionClear = actionClear;
        }

        public static TOrderTree CreateOrderTree(bool isArcadeMode, TSkill skill, TList<TOrderTree> alreadyRegisteredOrderTreeList)
        {
            return m_Func(TLoaderSingleton.GetSingleton().RessourceLoader, isArcadeMode, skill, alreadyRegisteredOrderTreeList);
        }

        internal static TOrderTree CreateCancelOrderTree(bool isArcadeMode, TSkill skill, TList<TOrderTree> alreadyRegisteredOrderTreeList)
        {
            return m_FuncCancel(TLoaderSingleton.GetSingleton().RessourceLoader, isArcadeMode, skill, alreadyRegisteredOrderTreeList);
        }

        public static void ClearCache()
        {
            m_ActionClear();
        }
    }
}
