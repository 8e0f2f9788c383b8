/*
 * Abstract order-tree node that only adds a helper for reading a unit's template data. The rest of
 * the behaviour is left to subclasses.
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

    /// <summary>
    /// Shared base for order tree nodes: gives them the template data of a unit.
    /// </summary>
    public abstract class TOrderTreeCommon : TOrderTree
    {
        #region Method

        public TOrderTreeCommon(TInterfaceBuilder doc, TOrderTree parent) : base(doc, parent) { }

        /// <summary>
        /// The template data of the unit's type, which tells what kind of unit it is.
        /// </summary>
        protected TUnitTemplateData UnitTemplateData(TUnit unit)
        {
            // Subclasses test this result with `is`, which is false for null. A unit whose type
            // yields no template data therefore fails every kind check instead of throwing.
            return Player.Helper.THelperUnitType.GetUnitTemplateDataOrNull(unit.UnitType);
        }

        #endregion
    }
}
