/*
 * Defines a non-shootable mover unit that watches a radius-1 circle for moving avatars and the
 * brain that chooses its next state from its first order. Init sets flags, stores the resource
 * loader and runs base Init. It then registers an InterfaceBuilder object property and builds two
 * states: a Detect wait state that calls Detect_OnExitOnMasterOrSlaveOnly on exit, and a Move
 * state. TBrainMoverTalker, set in InitOnMaster, reads StateDetect and StateMove from the unit
 * type, so Init must have run first. When an avatar is found, a scenario tip is spawned from the
 * unit's InterfaceBuilder and the first orders of both units are killed.
 */
using System;
using Common.Unit;
using Common.ODX;
using Common;
using Common.Helper;
using Common.Interface;
using UnitTemplate.StateType;
using Common.Geom;
using UnitTemplate.Common;
using Common.Generic;
using Common.CommandBase;
using UnitTemplate.CommandScript;
using Common.Lib;


namespace UnitTemplate.UnitType
{
    //////////////////////////////////////////////////////////////////////////////////
    public class TUnitTemplateMoverTalker : TGenericUnitTypeFromTemplate<TUnitTemplateDataMoverTalker>
    {
        //----------------------------------------------------------------------
        TStateType m_StateDetect;
        /// <summary>
        /// Assigned only in Init; null until then.
        /// </summary>
        TStateType m_StateMove;
        Message.Interface.IRessourceLoader m_RessourceLoader;
        /// <summary>
        /// Circle of radius 1 created by the data constructor. It is shared by the Detect state
        /// builder and the manual selection in Detect_OnExitOnMasterOrSlaveOnly. The parameterless
        /// constructor leaves it null.
        /// </summary>
        TSurface m_Surface;

        //----------------------------------------------------------------------
        public TStateType StateDetect { get { return m_StateDetect; } }
        public TStateType StateMove { get { return m_StateMove; } }

        internal Message.Interface.IRessourceLoader RessourceLoader
        {
            get
            {
                return m_RessourceLoader;
            }
        }
        /// <summary>
        /// Reads the property object at index 0; the editor check and detection treat it as the
        /// InterfaceBuilder property registered in Init.
        /// </summary>
        public TPropertyTypeObject PropertyTypeInterfaceBuilder { get { return GetPropertyObject(0); } }

        //----------------------------------------------------------------------
        public TUnitTemplateMoverTalker()
        {
        }

        //---------------------------------------------------
        public TUnitTemplateMoverTalker(TUnitTemplateDataMoverTalker data, TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
            : base(data, dicoFXToTimeInterval)
        {
            TSurface_Circle surface = new TSurface_Circle();
            surface.Radius = 1;
            m_Surface = surface;
        }

        //----------------------------------------------------------------------
        public override void Init(Message.Interface.IRessourceLoader ressourceLoader)
        {
            // IsShootable is false, and detection keeps only shootable targets, so one talker
            // never picks another talker as a target.
            IsSelectionable = true;
            IsUsable = true;
            IsShootable = false;
            ShouldAIShootAtIt = false;
            IsAlwaysVisibleIfNeutral = false;
            m_RessourceLoader = ressourceLoader;

            //---------------------------------------------------
            base.Init(ressourceLoader);
            //---------------------------------------------------
            TODX odx = TODX.GetSingleton();

            // Registers an object property under the common InterfaceBuilder path, typed
            // TInterfaceBuilder, or reuses it if it already exists.
            AddOrReUsePropertyObject(odx, "/CommonProperty/InterfaceBuilder", true, "InterfaceBuilder", typeof(TInterfaceBuilder));

            //----------------------------------------------------------------------
            m_StateDetect
                = AddState(
                    odx,
                    "Detect", "D",
                    UnitTemplateData.RootDatabaseName + "/Detect",
                    false);

            // Builds the wait state with 0.5, the detection circle and the exit callback. The
            // callback does the actual avatar check each time the state is left.
            TStateTypeBuilderWaitIsTaken builderWaitIndefinitely = new TStateTypeBuilderWaitIsTaken(0.5, false, m_Surface
                , Detect_OnExitOnMasterOrSlaveOnly
                , m_RessourceLoader);

            builderWaitIndefinitely.Build(m_StateDetect);

            //----------------------------------------------------------------------
            m_StateMove
                = AddState(
                    odx,
                    "Move", "M",
                    UnitTemplateData.RootDatabaseName + "/Move",
                    false);

            // The Move state is built with null and 0 and needs no other per-unit data.
            TStateTypeBuilderMove builderMove = new TStateTypeBuilderMove(null,0);
            builderMove.Build(m_StateMove);

            //----------------------------------------------------------------------
        }

        //////////////////////////////////////////////////////////////////////////////
        public override bool CheckAndCorrectBeforeSaveInEditor(TUnit unit, out String error)
        {
            // The base check runs first; if it fails, its error message is returned unchanged.
            if (base.CheckAndCorrectBeforeSaveInEditor(unit, out error))
            {
                // An unset or wrongly typed value fails the "is" test, so saving is refused until
                // a TInterfaceBuilder is assigned.
                if (!((unit.FindProperty(PropertyTypeInterfaceBuilder) as TPropertyObject).ObjectValue is TInterfaceBuilder))
                {
                    error = "InterfaceBuilder property must be defined";
                    return false;
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        //----------------------------------------------------------------------
        public override void InitOnMaster()
        {
            Brain = new TBrainMoverTalker();
        }

        //----------------------------------------------------------------------
        public override double RetrieveVisionRadius(TUnit unit, out bool isStopByObstacles)
        {
            // The radius comes from the template data, and vision from this unit is always stopped
            // by obstacles.
            var unitTemplateData = GetUnitTemplateData();

            double visionRadius = unitTemplateData.GetVisionRadius();
            isStopByObstacles = true;

            return visionRadius;
        }

        //----------------------------------------------------------------------
        public override bool HasGroundCollision()
        {
            return true;
        }
        /// <summary>
        /// Returns a closed square of side twice RetrieveRadius() centered on the origin; the unit
        /// argument is not used. For radius 0.5, the corners are (-0.5,-0.5), (-0.5,0.5), (0.5,0.5)
        /// and (0.5,-0.5). The square is marked non-static and blocking for light units.
        /// </summary>
        public override TPolygon2D RetrieveGroundCollision(TUnit unitNotToUseExceptForPolygon, out bool isGroundBlockedForLightUnit,out bool isStaticGroundOccupation)
        {
            isStaticGroundOccupation = false;

            double radius = RetrieveRadius();

            TPolygon2D retPolygon = new TPolygon2D();
            retPolygon.AddPoint(new TVector2D(-radius, -radius));
            retPolygon.AddPoint(new TVector2D(-radius, radius));
            retPolygon.AddPoint(new TVector2D(radius, radius));
            retPolygon.AddPoint(new TVector2D(radius, -radius));

            retPolygon.SetOpen(false);

            isGroundBlockedForLightUnit = true;
            return retPolygon;
        }
        //----------------------------------------------------------------------
        public override TList<TOrderType> AllowedOrderTypeList()
        {
            // Adds five mover orders to whatever the base type allows.
            TList<TOrderType> order = base.AllowedOrderTypeList();

            order.Add(TAIConst.OrderMoveWithDestination);//mover order
            order.Add(TAIConst.OrderMoveAndAttackWithDestination);
            order.Add(TAIConst.OrderHoldPosition);
            order.Add(TAIConst.OrderGuardPosition);
            order.Add(TAIConst.OrderFollowUnit);

            return order;
        }

        //----------------------------------------------------------------------
        public override TDynamicInfo GetDynamicInfo(TUnit unitOrNull)
        {
            // Returns the base info unchanged.
            TDynamicInfo dynamicInfo = base.GetDynamicInfo(unitOrNull);
            return dynamicInfo;
        }

        //----------------------------------------------------------------------
        public override bool IsDamageDone(TUnit shooterOrNull, int shooterAgilityOrMinusOne, TUnit target, int randomIntBetweenZeroAnd99, ILog loggerOrNull)
        {
            // Hits on this unit never count as damage.
            return false;
        }

        //-------------------------------------------------------------------------------
        public override int RetrieveXP(TUnit unit)
        {
            return 0;
        }
        //-------------------------------------------------------------------------------
        private void Detect_OnExitOnMasterOrSlaveOnly(TUnit unit)
        {
            TListStruct10<TUnit> lucky;
            lucky = new TListStruct10<TUnit>();
            // A coarse selection by the circle's bounding box around the unit; the exact
            // intersection is tested below.
            unit.World.UnitGrid.Select(m_Surface.GetBoundingBox(unit), ref lucky);

            for (int index = 0; index < lucky.Count; index++)
            {
                TUnit target = lucky[index];
                // A target must be alive, shootable, started, moving with speed above 0, inside
                // the circle and an avatar. A standing avatar with speed 0 is skipped.
                if (
                    !target.Killed
                    && target.UnitType.IsShootable
                    && target.Started
                    && target.UnitType.RetrieveSpeed(target) > 0//do not take non moving avatar
                    && (m_Surface.Intersect(unit, target))
                    && target.UnitType.IsAvatar())
                {
                    // With no builder set, no tip is spawned, but the orders below are still
                    // killed.
                    TInterfaceBuilder builder = (unit.FindProperty(PropertyTypeInterfaceBuilder) as TPropertyObject).ObjectValue as TInterfaceBuilder;
                    if (builder != null)
                    {
                        TCommandSpawnScenarioTip.SpawnScenarioTip(unit, unit.World, target.Position2D, builder
                            , false);
                    }

                    // Killing both first orders stops the avatar and the talker after contact.
                    // Every matching avatar in the loop triggers its own tip.
                    if (target.FirstOrder != null)
                        target.FirstOrder.Kill();
                    if (unit.FirstOrder != null)
                        unit.FirstOrder.Kill();
                }
            }
        }
    }
    //////////////////////////////////////////////////////////------------------------------------///////////////////////////////////////
    //////////////////////////////////////////////////////////------------------------------------///////////////////////////////////////
    public class TBrainMoverTalker : TBrainMoverBase
    {
        //----------------------------------------------------------------------
        public TBrainMoverTalker()
        {
        }

        //----------------------------------------------------------------------
        protected override TStateType LaunchThink(TUnit unit, out TStateParam stateParam)
        {
            // The unit's type must be TUnitTemplateMoverTalker; the state fields read below come
            // from it.
            TUnitTemplateMoverTalker unitTemplate = unit.UnitType as TUnitTemplateMoverTalker;

            KillMoveOrder_IFN(unit);


            // With no order, unitToFollow stays null and the unit idles in Detect; a follow order
            // passes its target unit instead.
            if (unit.FirstOrder == null ||
                                unit.FirstOrder.OrderType == TAIConst.OrderFollowUnit)
            {
                TUnit unitToFollow = null;

                if (unit.FirstOrder != null && unit.FirstOrder.OrderType == TAIConst.OrderFollowUnit)
                {
                    // A follow order is expected to be a TOrderWithUnit.
                    TUnit u = (unit.FirstOrder as TOrderWithUnit).UnitValue;
                    unitToFollow = u;
                }

                return LaunchThinkNothingOrFollowUnit(unit, unitToFollow, unitTemplate.StateDetect, unitTemplate.StateMove, unitTemplate.StateDetect, out stateParam);
            }
            else if (unit.FirstOrder.OrderType == TAIConst.OrderMoveAndAttackWithDestination ||
                                    unit.FirstOrder.OrderType == TAIConst.OrderGuardPosition)
            {
                TOrderWithDestination order = unit.FirstOrder as TOrderWithDestination;

                // Within 0.2 of the destination counts as arrived. For example, a distance of 0.15
                // idles in Detect, while 0.3 starts a move.
                if (THelperGeom.Distance2D(unit.Position2D, order.Destination) < 0.2)
                {
                    return LaunchThinkNothing(unit, unitTemplate.StateDetect, unitTemplate.StateDetect, out stateParam);
                }
                else
                {
                    return LaunchThinkGoTo(unit, order.Destination, unitTemplate.StateMove, unitTemplate.StateDetect, out stateParam);
                }
            }
            else if (unit.FirstOrder.OrderType == TAIConst.OrderHoldPosition)
            {
                // Hold position never moves and only keeps detecting.
                return LaunchThinkNothing(unit, unitTemplate.StateDetect, unitTemplate.StateDetect, out stateParam);
            }
            else
            {
                // Any other order, such as a plain move, is read as a TOrderWithDestination and
                // sends the unit toward its destination.
                TOrderWithDestination order = unit.FirstOrder as TOrderWithDestination;
                return LaunchThinkGoTo(unit, order.Destination, unitTemplate.StateMove, unitTemplate.StateDetect, out stateParam);
            }
        }
    }
}
