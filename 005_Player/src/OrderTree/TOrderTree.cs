/*
 * A node in a tree of orders that can be given to units. Each node keeps its parent and an
 * interface builder. Subclasses supply its icon, key, leaf status and children, per-unit
 * availability, direct-execution test, cursor and the actual dispatch. Callers use SendOrder,
 * which keeps only the units IsAvailableForUnit accepts and calls VirtualSendOrder only if at
 * least one remains.
 */
using Common.Generic;

namespace Player.OrderTree
{
    using TDelaunayCurve = Common.Delaunay.TDelaunayCurve;
    using TDelaunayPolygon = Common.Delaunay.TDelaunayPolygon;

    using TVector2D = Common.Geom.TVector2D;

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

    using TTotemTemplate = UnitTemplate.UnitType.TUnitTemplateTotem;
    using TNexusTemplate = UnitTemplate.UnitType.TUnitTemplateNexus;

    using TAvatarTemplate = UnitTemplate.UnitType.TUnitTemplateAvatar;

    using TCommonUnitTypeFromTemplate = Message.Unit.TCommonUnitTypeFromTemplate;
    using TUnitTemplateData = Message.Unit.TUnitTemplateData;



    using TWorld = Common.World.TWorld;


    using TInterfaceBuilder = Common.Interface.TInterfaceBuilder;

    using TView = Client.View.TView;

    public abstract class TOrderTree : TSuper
    {
        #region Data

        /// <summary>
        /// Set once from the constructor and never changed.
        /// </summary>
        public readonly TOrderTree Parent;
        public readonly TInterfaceBuilder InterfaceBuilderOrNull;

        #endregion

        #region Virtual Method

        /// <summary>
        /// By default a node is not a cancel entry. Subclasses override this to mark one.
        /// </summary>
        public virtual bool IsCancel { get { return false; } }

        /// <summary>
        /// By default an order is always enabled and its wait is fully done (proportion 1.0). The
        /// unit is not used by this default.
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
        /// The default compares references, so two distinct instances are never similar unless a
        /// subclass overrides this.
        /// </summary>
        public virtual bool IsSimilar(TOrderTree orderTree)
        {
            return orderTree == this;
        }

        #endregion

        #region Abstract Method

        /// <summary>
        /// Returns the main icon id and reports the background and target-type icons through the
        /// out parameters.
        /// </summary>
        public abstract int IconIdImageVer(Common.Generic.TList<TUnit> unitList, Message.Interface.IRessourceLoader ressourceLoader, out int backgroundIcon, out int targetTypeIcon);

        public abstract bool IsLeef { get; }
        public abstract Common.Generic.TList<TOrderTree> SubTreeList { get; }

        public abstract bool IsAvailableForUnit(TUnit unit, Message.Interface.IRessourceLoader ressourceLoader);

        public abstract bool IsDirectExecution(TUnit unit, Message.Interface.IRessourceLoader ressourceLoader, out TUnit target /* For IsGuard */);

        public abstract string Key
        {
            get;
        }

        /// <summary>
        /// Reached only through SendOrder, with a list holding just the units that passed
        /// IsAvailableForUnit and never an empty one.
        /// </summary>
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
        /// Filters before dispatching. With 3 units of which only 1 is available, VirtualSendOrder
        /// receives a list of that 1 unit. With 0 available units it returns false without
        /// dispatching.
        /// </summary>
        public bool SendOrder(Common.Unit.ISendAIRequest sendAIRequest, TKillableList<TUnit> orderGroup, TList<TUnit> unitList, TUnit targetUnit, TVector2D targetPosition, Common.Helper.EFormationType formationType, TView view, Message.Interface.IRessourceLoader ressourceLoader, bool isFeedback)
        {
            // The eligible units go into a fresh list, so the caller's unitList is never modified.
            TList<TUnit> unitListEligible = new TList<TUnit>();

            foreach (TUnit unit in unitList)
            {
                if (IsAvailableForUnit(unit, ressourceLoader))
                {
                    unitListEligible.Add(unit);
                }
            }

            return unitListEligible.Count > 0 ? VirtualSendOrder(sendAIRequest, orderGroup, unitListEligible, targetUnit, targetPosition, formationType, view, ressourceLoader, isFeedback) : false;
        }

        /// <summary>
        /// Turns the killable list into a TList through CopyOfList and reuses the filtering
        /// overload above.
        /// </summary>
        public bool SendOrder(Common.Unit.ISendAIRequest sendAIRequest, TKillableList<TUnit> orderGroup, TKillableList<TUnit> unitList, TUnit targetUnit, TVector2D targetPosition, Common.Helper.EFormationType formationType, TView view, Message.Interface.IRessourceLoader ressourceLoader, bool isFeedback)
        {
            return SendOrder(sendAIRequest, orderGroup, unitList.CopyOfList(), targetUnit, targetPosition, formationType, view, ressourceLoader, isFeedback);
        }

        #endregion
    }
}
