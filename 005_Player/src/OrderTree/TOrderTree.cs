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
    using TWallTemplate = UnitTemplate.UnitType.TUnitTemplateWallTower;
    using TAmmoUsineTemplate = UnitTemplate.UnitType.TUnitTemplateAmmoFactory;
    using TReloaderFromAmmoTemplate = UnitTemplate.UnitType.TUnitTemplateReloaderFromAmmo;
    using TTotemTemplate = UnitTemplate.UnitType.TUnitTemplateTotem;
    using TNexusTemplate = UnitTemplate.UnitType.TUnitTemplateNexus;
    using TLightUsineTemplate = UnitTemplate.UnitType.TUnitTemplateLightFactory;
    using TSpawnerTemplate = UnitTemplate.UnitType.TUnitTemplateSpawner;

    using TAvatarTemplate = UnitTemplate.UnitType.TUnitTemplateAvatar;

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
    /// Node of the order menu tree: a leaf sends an order, other nodes hold sub-trees.
    /// </summary>
    public abstract class TOrderTree : TSuper
    {
        #region Data

        public readonly TOrderTree Parent;
        public readonly TInterfaceBuilder InterfaceBuilderOrNull;

        #endregion

        #region Virtual Method

        public virtual bool IsCancel { get { return false; } }

        /// <summary>
        /// By default an order is always enabled, with its wait fully done (proportion 1.0).
        /// </summary>
        public virtual bool IsEnableNow(TUnit unit /* For debugging */, Message.Interface.IRessourceLoader ressourceLoader, out double proportionWaitDone)
        {
            proportionWaitDone = 1.0;
            return true;
        }

        public virtual bool IsSkillOrIsArtifact
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// By default an order is only similar to itself (reference equality).
        /// </summary>
        public virtual bool IsSimilar(TOrderTree orderTree)
        {
            return orderTree == this;
        }

        #endregion

        #region Abstract Method

        public abstract int IconIdImageVer(Common.Generic.TList<TUnit> unitList, Message.Interface.IRessourceLoader ressourceLoader, out int backgroundIcon, out int targetTypeIcon);

        public abstract bool IsLeef { get; }
        public abstract Common.Generic.TList<TOrderTree> SubTreeList { get; }

        public abstract bool IsAvailableForUnit(TUnit unit, Message.Interface.IRessourceLoader ressourceLoader);

        public abstract bool IsDirectExecution(TUnit unit, Message.Interface.IRessourceLoader ressourceLoader, out TUnit target /* For IsGuard */);

        public abstract string Key
        {
            get;
        }

        protected abstract bool VirtualSendOrder(Common.Unit.ISendAIRequest sendAIRequest, TKillableList<TUnit> orderGroup, TList<TUnit> unitList, TUnit targetUnit, TVector2D targetPosition, Common.Helper.EFormationType formationType, TView view, Message.Interface.IRessourceLoader ressourceLoader, bool isFeedback);

        public abstract int GetMouseCursorIdVer(TKillableList<TUnit> orderGroup, TUnit targetUnit, TVector2D targetPosition, Message.Interface.IRessourceLoader ressourceLoader, out int idFXVerOrZero);

        #endregion

        #region Method

        public TOrderTree(TInterfaceBuilder doc, TOrderTree parent)
            : base()
        {
            Parent = parent;
            InterfaceBuilderOrNull = doc;
        }

        /// <summary>
        /// Filters the units down to those this order applies to, and sends nothing if none remain.
        /// </summary>
        public bool SendOrder(Common.Unit.ISendAIRequest sendAIRequest, TKillableList<TUnit> orderGroup, TList<TUnit> unitList, TUnit targetUnit, TVector2D targetPosition, Common.Helper.EFormationType formationType, TView view, Message.Interface.IRessourceLoader ressourceLoader, bool isFeedback)
        {
            TList<TUnit> unitListEligible = new TList<TUnit>();

            foreach (TUnit unit in unitList)
            {
                if (IsAvailableForUnit(unit, ressourceLoader))
                {
                    unitListEligible.Add(unit);
                }
            }

            // Returns false without calling VirtualSendOrder when no unit is eligible, so
            // overrides never see an empty list.
            return unitListEligible.Count > 0 ? VirtualSendOrder(sendAIRequest, orderGroup, unitListEligible, targetUnit, targetPosition, formationType, view, ressourceLoader, isFeedback) : false;
        }

        /// <summary>
        /// Works on a copy of the killable list, so changes to the caller's list during sending do
        /// not affect the loop.
        /// </summary>
        public bool SendOrder(Common.Unit.ISendAIRequest sendAIRequest, TKillableList<TUnit> orderGroup, TKillableList<TUnit> unitList, TUnit targetUnit, TVector2D targetPosition, Common.Helper.EFormationType formationType, TView view, Message.Interface.IRessourceLoader ressourceLoader, bool isFeedback)
        {
            return SendOrder(sendAIRequest, orderGroup, unitList.CopyOfList(), targetUnit, targetPosition, formationType, view, ressourceLoader, isFeedback);
        }

        #endregion
    }
}
