/*
 * Base for unit predicates. Subclasses supply KeepUnit, and FilterList applies it to a plain list
 * or a killable list, returning a new list of the kept units in their original order. UnitTitle
 * gives subclasses a hook for a per-unit title and returns null by default.
 */
using System;
using Common;
using Common.Generic;
using Common.Interface;
using Common.Unit;
namespace Common . Filter
{
    public abstract class TUnitFilterBase : TSuper , IUnitFilter , IUnitFilterBase
    {
        
        #region Init

        public TUnitFilterBase()
        {
        }
        #endregion
        
        #region IUnitFilter implementation

        public TList<TUnit> FilterList(TList<TUnit> unitList)
        {
            // Capacity is preset to the input size, the most the result can hold. The input list
            // itself is only read.
            TList<TUnit> newList = new TList<TUnit>(unitList.Count) ;
            for (int i = 0 ; i < unitList.Count; i++)
            {
                TUnit unit = unitList[i] ;
                if (KeepUnit(unit))
                {
                    newList.Add(unit) ;
                }
            }
            return newList ;
        }

        public TKillableList<TUnit> FilterList(TKillableList<TUnit> unitList)
        {
            TKillableList<TUnit> newList = new TKillableList<TUnit>() ;
            for (int i = 0 ; i < unitList.Count; i++)
            {
                TUnit unit = unitList[i] ;
                if (KeepUnit(unit))
                {
                    newList.Add(unit) ;
                }
            }
            return newList ;
        }

        public abstract bool KeepUnit(TUnit unit) ;

        #endregion
        
        #region Unit title

        public virtual string UnitTitle(TUnit unit)
        {
            return null ;
        }
        #endregion
    }
}
