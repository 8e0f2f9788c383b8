/*
 * Abstract leaf of the order tree. It reports itself as a leaf and has no child list, leaving
 * availability, execution and dispatch to subclasses.
 */
using Common.Generic;

namespace Player.OrderTree
{
    using TDelaunayCurve = Common.Delaunay.TDelaunayCurve;
    using TDelaunayPolygon = Common.Delaunay.TDelaunayPolygon;


    using TUnit = Common.Unit.TUnit;
    using TPeople = Common.Unit.TPeople;
    using TOrderType = Common.Unit.TOrderType;
    using TOrder = Common.Unit.TOrder;
    using TOrderWithDestination = Common.Unit.TOrderWithDestination;
    using TState = Common.Unit.TState;
    using TWeapon = Common.Unit.TWeapon;


    using TSkill = Common.Unit.TSkill;


    using TMoverShooterTemplate = UnitTemplate.UnitType.TUnitTemplateMoverShooter;
    using TMoverKamikazeTemplate = UnitTemplate.UnitType.TUnitTemplateMoverKamikaze;
    using TMoverHealerTemplate = UnitTemplate.UnitType.TUnitTemplateMoverHealer;
    using TMoverTemplate = UnitTemplate.UnitType.TUnitTemplateMover;
    using TFlyerTemplate = UnitTemplate.UnitType.TUnitTemplateFlyer;


    using TCommonUnitTypeFromTemplate = Message.Unit.TCommonUnitTypeFromTemplate;
    using TUnitTemplateData = Message.Unit.TUnitTemplateData;



    using TWorld = Common.World.TWorld;


    using TInterfaceBuilder = Common.Interface.TInterfaceBuilder;

    using TView = Client.View.TView;

    public abstract class TOrderTreeLeef : TOrderTreeCommon
    {
        #region Property

        public override bool IsLeef { get { return true; } }
        /// <summary>
        /// Returns null rather than an empty list, so code walking the tree must check IsLeef
        /// before iterating SubTreeList.
        /// </summary>
        public override TList<TOrderTree> SubTreeList { get { return null; } }

        #endregion

        #region Method

        public TOrderTreeLeef(TInterfaceBuilder doc, TOrderTree parent) : base(doc, parent)     { }

        #endregion
    }
}
