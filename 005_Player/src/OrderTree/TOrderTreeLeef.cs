using Common.Generic;

namespace Player.OrderTree
{
    using TDelaunayCurve = Common.Delaunay.TDelaunayCurve;
    using TDelaunayPolygon = Common.Delaunay.TDelaunayPolygon;
    using TDelaunayTriangle = Common.Delaunay.TDelaunayTriangle;

    using TMatrix = Common.Geom.TMatrix;
    using TRotation2D = Common.Geom.TRotation2D;
    using TVector2D = Common.Geom.TVector2D;
    using TVector3D = Common.Geom.TVector3D;

    using TUnit = Common.Unit.TUnit;
    using TPeople = Common.Unit.TPeople;
    using TOrderType = Common.Unit.TOrderType;
    using TOrder = Common.Unit.TOrder;
    using TOrderWithDestination = Common.Unit.TOrderWithDestination;
    using TOrderWithRetarget = Common.Unit.TOrderWithRetarget;
    using TOrderKamikaze = Common.Unit.TOrderKamikaze;
    using TState = Common.Unit.TState;
    using TStatePhysicMove = Common.Unit.TStatePhysicMove;
    using TStateAttack = Common.Unit.TStateAttack;
    using TStateStay = Common.Unit.TStateStay;
    using TStateMove = Common.Unit.TStateMove;
    using TWeapon = Common.Unit.TWeapon;
    using TWeaponSlot = Common.Unit.TWeaponSlot;
    using TWeaponKamikaze = Common.Unit.TWeaponKamikaze;

    using TOrderWorkerBuild = Common.Unit.TOrderWorkerBuild;

    using TSkill = Common.Unit.TSkill;
    using TArtefact = Common.Unit.TArtefact;

    using TObserverType = UnitTemplate.TObserverType;

    using TMoverZoneTemplate = UnitTemplate.TMoverGroundCollision;
    using TMoverShooterTemplate = UnitTemplate.UnitType.TUnitTemplateMoverShooter;
    using TMoverKamikazeTemplate = UnitTemplate.UnitType.TUnitTemplateMoverKamikaze;
    using TMoverHealerTemplate = UnitTemplate.UnitType.TUnitTemplateMoverHealer;
    using TMoverTemplate = UnitTemplate.UnitType.TUnitTemplateMover;
    using TFlyerTemplate = UnitTemplate.UnitType.TUnitTemplateFlyer;
    using TBuildingTemplate = UnitTemplate.UnitType.TUnitTemplateBuilding;

    using TTempleTemplate = UnitTemplate.UnitType.TUnitTemplateTemple;

    using TCommonUnitTypeFromTemplate = Message.Unit.TCommonUnitTypeFromTemplate;
    using TUnitTemplateData = Message.Unit.TUnitTemplateData;

    using TRessourceLoaderClient = Message.Ressource.TRessourceLoaderClient;

    using TBuildingTypeTytan = UnitTemplate.Tytan.TBuildingTypeTytan;
    using TDeckTypeTytan = UnitTemplate.Tytan.TDeckTypeTytan;
    using TAmmoTypeTytan = UnitTemplate.Tytan.TAmmoTypeTytan;
    using TMoverRobotTypeTytan = UnitTemplate.Tytan.TMoverRobotTypeTytan;

    using TWorld = Common.World.TWorld;
    using TDotationPool = Common.World.TDotationPool;

    using ECoalition = Common.Game.ECoalition;

    using TInterfaceBuilder = Common.Interface.TInterfaceBuilder;

    using TView = Client.View.TView;

    /// <summary>
    /// A leaf has no sub-trees, so SubTreeList is null rather than empty, and callers must check
    /// IsLeef first.
    /// </summary>
    public abstract class TOrderTreeLeef : TOrderTreeCommon
    {
        #region Property

        public override bool IsLeef { get { return true; } }
        public override TList<TOrderTree> SubTreeList { get { return null; } }

        #endregion

        #region Method

        public TOrderTreeLeef(TInterfaceBuilder doc, TOrderTree parent) : base(doc, parent)     { }

        #endregion
    }
}
