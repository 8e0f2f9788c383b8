/*
 * Base for leaf orders that move units, open to movers, flyers and avatars whose current order can
 * be interrupted. Move orders never execute directly. The static helpers give each unit a
 * formation destination and try to build or join a trajectory. They collect per-unit commands (set
 * trajectory, kill order, reset position, create order) into one command object and send it
 * through the given ISendAIRequest in a single call. The locked variant takes the world writer
 * lock, searches paths synchronously and plays feedback effects. The unlocked variant does
 * neither, so every unit gets a position reset instead of a trajectory. Two static fields throttle
 * the per-unit order feedback effect across all instances.
 */
using System;
using System.Collections.Generic;
using Common.Generic;

namespace Player.OrderTree
{
    using TDelaunayCurve = Common.Delaunay.TDelaunayCurve;
    using TDelaunayPolygon = Common.Delaunay.TDelaunayPolygon;

    using TVector2D = Common.Geom.TVector2D;
    using TMobile = Common.Geom.TMobile;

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

    using TMoverBaseTemplateData = UnitTemplate.UnitType.TUnitTemplateDataMoverBase;
    using TFlyerTemplateData = UnitTemplate.UnitType.TUnitTemplateDataFlyer;
    using TAvatarTemplateData = UnitTemplate.UnitType.TUnitTemplateDataAvatar;

    using TCommonUnitTypeFromTemplate = Message.Unit.TCommonUnitTypeFromTemplate;
    using TUnitTemplateData = Message.Unit.TUnitTemplateData;



    using TWorld = Common.World.TWorld;


    using TInterfaceBuilder = Common.Interface.TInterfaceBuilder;

    using TView = Client.View.TView;


    public abstract class TOrderTreeLeefMoveBase : TOrderTreeLeef
    {
        #region Member

        /// <summary>
        /// Shared by every instance. Together with m_UnitIdLastFeedback it throttles the
        /// per-unit-type feedback effect (see the check in PrivateSendMoveOrderWithFormation).
        /// </summary>
        private static DateTime m_DateLastFeedback;
        private static int m_UnitIdLastFeedback;

        #endregion

        #region Method

        public TOrderTreeLeefMoveBase(TInterfaceBuilder doc, TOrderTree parent)
            : base(doc, parent)
        {
        }

        /// <summary>
        /// A move order always needs a destination from the user, so it is never executed directly
        /// and never yields a target.
        /// </summary>
        public override bool IsDirectExecution(TUnit unit, Message.Interface.IRessourceLoader ressourceLoader, out TUnit target)
        {
            target = null;
            return false;
        }

        public override bool IsAvailableForUnit(TUnit unit, Message.Interface.IRessourceLoader ressourceLoader)
        {
            // UnitTemplateData jamais null pour l'ia joueur...
            TUnitTemplateData unitTemplateData = UnitTemplateData(unit);
            // Both conditions must hold: the template data must be a mover, flyer or avatar kind
            // (derived kinds match too), and the current order must be interruptible. Null
            // template data fails the type test.
            return (unitTemplateData is TMoverBaseTemplateData
                || unitTemplateData is TFlyerTemplateData
                || unitTemplateData is TAvatarTemplateData)
                && unit.CurrentOrderCanBeInterrupted();
        }

        /// <summary>
        /// Needs a non-empty unitList, because unitList[0] supplies the world. It also relies on
        /// every unit getting an entry in the formation dictionary built first.
        /// </summary>
        private static void PrivateSendMoveOrderWithFormation(Common.Unit.ISendAIRequest sendAIRequest, TKillableList<TUnit> orderGroup, TList<TUnit> unitList, TVector2D targetPosition, Common.Helper.EFormationType formationType, TOrderType orderType, int idFeedbackFX, TView viewOrNull, bool trySynchroneSearch)
        {
            // The lambda flags units whose type is a TUnitTemplateMoverHealer, and BuildFormation
            // uses that flag when it places them.
            TDictionary<TUnit, TVector2D> dico = Common.Helper.THelperFormation.BuildFormation(unitList, targetPosition, formationType, (u) => u.UnitType is UnitTemplate.UnitType.TUnitTemplateMoverHealer);

            TWorld world = unitList[0].World;

            // Every command for every unit goes into this one object, which is sent once at the
            // end, so all the units' commands travel in a single request.
            Common.CommandBase.TCommandWithLocalVariable listCommandAtomic = new Common.CommandBase.TCommandWithLocalVariable();
            listCommandAtomic.List = new Common.Generic.TList<Common.CommandBase.TCommandAtomic>();

            // Ajout des unitée dans la liste des chassuers. Traitement dans l'ordre
            TList<TUnit> listAdd = new TList<TUnit>();
            // Only units not yet present are registered and remembered in listAdd. Units that were
            // already in the dictionary are left there at the end.
            foreach (TUnit unit in unitList)
            {
                if (!unit.World.WorldClientData.MovingUnitManager.CurrentlyMovingUnitDico.ContainsKey(unit))
                {
                    unit.World.WorldClientData.MovingUnitManager.CurrentlyMovingUnitDico[unit] = unit;
                    listAdd.Add(unit);
                }
            }

            // Receives the effect object from PlayFX_IFP. It is never read.
            TMobile mobile = default(TMobile);
            foreach (TUnit unit in unitList)
            {
                // isClose is true only when the unit already has a destination order, that order's
                // destination and the unit's state position both lie near the trajectory's wanted
                // destination, and the tolerance is 10% of radius times scale. For radius 2 and
                // scale 1.5 the tolerance is 0.3.
                bool isClose = false;
                if (unit.FirstOrder != null)
                {
                    double closeRadius = unit.UnitType.RetrieveRadius() * unit.Scale * 0.1;
                    if (unit.FirstOrder is Common.Unit.TOrderWithDestination && unit.Trajectory != null)
                    {
                        // Si le nouvel ordre est presque pareil que l'ancien, et aue on est à peu près sur le curve...
                        TVector2D oldDestination = (unit.FirstOrder as Common.Unit.TOrderWithDestination).Destination;
                        if (oldDestination.IsClose(unit.Trajectory.WantedDestination, closeRadius))
                        {
                            if (unit.State != null && unit.State.StateParam is Common.Unit.TStateParamPosition)
                            {
                                if ((unit.State.StateParam as Common.Unit.TStateParamPosition).Position.IsClose(unit.Trajectory.WantedDestination, closeRadius))
                                {
                                    isClose = true;
                                }
                            }
                        }
                    }
                }

                TVector2D destination = dico[unit];
                // With radius 2 and scale 1.5 the search radius is 3, and the path search below is
                // given 30, ten times that. The collision bypass flag it returns is not used.
                double radiusForSearch = unit.UnitType.RetrieveRadius() * unit.Scale;
                Common.Delaunay.TDelaunayCurve curve = null;

                // Without a synchronous search the curve stays null, so the unit loses its
                // trajectory and gets a position reset below.
                if (trySynchroneSearch)
                {
                    bool byPassCollision;
                    curve = unit.SearchPath(destination, 10 * radiusForSearch, 0, out byPassCollision);
                }

                bool hasOrderWithPath = false;
                bool sendPositionAtomicCommand = false;
                if (curve != null)
                {
                    double speed = unit.GroupSpeed();
                    if (speed > 0.0)
                    {
                        // The new path is joined to the running trajectory only when the unit is
                        // close, the trajectory still has time left, and the group speed equals
                        // the trajectory's speed exactly. Any other case builds a new trajectory.
                        if (isClose && unit.Trajectory != null && unit.Trajectory.RemainingTime(unit.World.Scheduler.GameTimeInSeconds) > 0.0 && speed == unit.Trajectory.Speed)
                        {
                            // After joining, the state position and the destination used for the
                            // order and the effects both move to the trajectory's wanted
                            // destination.
                            unit.Trajectory.Join(curve, unit.World.Scheduler.GameTimeInSeconds, unit.Orientation2D, unit.UnitType.IsLightUnit(), radiusForSearch);

                            // On réajuste la position
                            if (unit.State != null && unit.State.StateParam is Common.Unit.TStateParamPosition)
                            {
                                (unit.State.StateParam as Common.Unit.TStateParamPosition).ChangePosition(unit.Trajectory.WantedDestination);
                            }

                            destination = unit.Trajectory.WantedDestination;

                            // Envoie de l'ordre...
                            Common.CommandProtocol.TCommandSetTrajectory cmdSetTrajectory = new Common.CommandProtocol.TCommandSetTrajectory();
                            cmdSetTrajectory.SetTrajectory = true;
                            cmdSetTrajectory.UnitId = unit.Id;
                            cmdSetTrajectory.Trajectory = unit.Trajectory.Save();
                            listCommandAtomic.List.Add(cmdSetTrajectory);

                            // Set only when the trajectory is joined. The unit's existing order is
                            // then kept, and in every other case an existing order gets a kill
                            // command below.
                            hasOrderWithPath = true;
                        }
                        else
                        {
                            // The old trajectory is cleared before the new one is built toward the
                            // curve's end at the current game time.
                            unit.Trajectory = null;
                            Common.Delaunay.TTrajectory trajectory = new Common.Delaunay.TTrajectory(curve.End);
                            trajectory.Init(curve, unit.World.Scheduler.GameTimeInSeconds, speed, unit.Orientation2D, unit.UnitType.IsLightUnit(), radiusForSearch);
                            unit.Trajectory = trajectory;

                            // Envoie de l'ordre...
                            Common.CommandProtocol.TCommandSetTrajectory cmdSetTrajectory = new Common.CommandProtocol.TCommandSetTrajectory();
                            cmdSetTrajectory.SetTrajectory = true;
                            cmdSetTrajectory.UnitId = unit.Id;
                            cmdSetTrajectory.Trajectory = trajectory.Save();
                            listCommandAtomic.List.Add(cmdSetTrajectory);
                        }
                    }
                    else
                    {
                        // A curve with zero group speed cannot be followed, so the unit drops its
                        // trajectory and its position is resent instead.
                        unit.Trajectory = null;
                        sendPositionAtomicCommand = true;
                    }
                }
                else
                {
                    unit.Trajectory = null;
                    sendPositionAtomicCommand = true;
                }

                if (unit.FirstOrder != null && !hasOrderWithPath)
                {
                    Common.CommandProtocol.TCommandKillOrder cmdKillOrder = new Common.CommandProtocol.TCommandKillOrder();
                    cmdKillOrder.UnitId = unit.Id;
                    listCommandAtomic.List.Add(cmdKillOrder);
                }

                if (sendPositionAtomicCommand)
                {
                    // Pins the master position to where the unit stands now, so a unit without a
                    // usable path stays in place.
                    Common.CommandProtocol.TCommandSetMatrix cmdSetMatrix = new Common.CommandProtocol.TCommandSetMatrix();
                    cmdSetMatrix.UnitId = unit.Id;
                    cmdSetMatrix.Position2D = unit.Position2D;
                    cmdSetMatrix.SetMasterPosition2D = true;
                    listCommandAtomic.List.Add(cmdSetMatrix);
                }

                // A unit whose type does not allow this order type gets no new order. It may still
                // have had its order killed and its position reset above.
                if (unit.UnitType.AllowedOrderTypeList().Contains(orderType))
                {
                    Common.CommandProtocol.TCommandCreateOrder cmdCreateOrder = new Common.CommandProtocol.TCommandCreateOrder(unit.Id);
                    cmdCreateOrder.OrderType = orderType;
                    cmdCreateOrder.SetOtherUnitInOrderGroupOrNull(orderGroup);
                    cmdCreateOrder.ReceivedTime = unit.World.Scheduler.GameTimeInSeconds;
                    if (viewOrNull != null)
                    {
                        // This effect is played at each unit's own destination, so moving 5 units
                        // plays it 5 times.
                        if (idFeedbackFX > 0)
                        {
                            viewOrNull.PlayFX_IFP(	idFeedbackFX,
                                                    destination,
                                                    new TVector2D(1.0, 0.0),
                                                    1.0,
                                                    new TVector2D(1.0, 1.0),
                                                    null,
                                                    world,
                                                    false,
                                                    out mobile);
                        }
                        if (unit.UnitType.RetrieveOnNewOrderFXFeedbackCommand_OrZero() != 0)
                        {
                            // The unit type's own feedback effect plays when the unit differs from
                            // the last one that played it or more than 30 seconds have passed.
                            // Ordering the same unit twice within 10 seconds plays it once, and
                            // ordering a different unit plays it again at once.
                            if (m_UnitIdLastFeedback != unit.Id || m_DateLastFeedback < DateTime.UtcNow.AddSeconds(-30))
                            {
                                m_UnitIdLastFeedback = unit.Id;
                                m_DateLastFeedback = DateTime.UtcNow;

                                viewOrNull.PlayFX_IFP(	unit.UnitType.RetrieveOnNewOrderFXFeedbackCommand_OrZero(),
                                                            destination,
                                                            new TVector2D(1.0, 0.0),
                                                            1.0,
                                                            new TVector2D(1.0, 1.0),
                                                            null,
                                                            world,
                                                            false,
                                                            out mobile);

                            }
                        }
                    }
                    // Set after the effects, using the same destination, which is the wanted
                    // destination when the trajectory was joined.
                    cmdCreateOrder.SetDestination(destination);
                    listCommandAtomic.List.Add(cmdCreateOrder);
                }
            }

            // Remove des unitées dans la liste des chassuers. Traitement dans l'ordre de la création. (Permet au controler de voir le tremblement des unitées en première)
            // On l'enlève ici pour ce déconnecter du worldlock : car cette methode est appelé au client alors que l'action
            // en théorie intervient sur le AI Server...
            foreach (TUnit unit in listAdd)
            {
                // Only the units this call registered are removed, so entries placed by someone
                // else stay in the dictionary.
                unit.World.WorldClientData.MovingUnitManager.CurrentlyMovingUnitDico.Remove(unit);
            }

            // The whole batch for all units is sent here in one request. Nothing is sent earlier.
            sendAIRequest.SendAIRequest(listCommandAtomic);
        }

        /// <summary>
        /// Returns true when the batch was built and sent, and false when an exception was logged.
        /// The writer lock is released in every case. An empty unitList throws on the first line,
        /// before the try, so that error is not logged here.
        /// </summary>
        public static bool SendMoveOrderWithFormation_WithLock(Common.Unit.ISendAIRequest sendAIRequest, TKillableList<TUnit> orderGroup, TList<TUnit> unitList, TVector2D targetPosition, Common.Helper.EFormationType formationType, TOrderType orderType, int idFeedbackFX, TView viewOrNull)
        {
            TWorld world = unitList[0].World;
            try
            {
                world.WorldReaderWriterLock.AcquireWriterLock();
                // The synchronous path search is enabled only in this locked variant.
                PrivateSendMoveOrderWithFormation(sendAIRequest, orderGroup, unitList, targetPosition, formationType, orderType, idFeedbackFX, viewOrNull, true);

                return true;
            }
            catch (Exception e)
            {
                world.Logger.LogException(e, () => "TOrderTreeLeefMoveBase.SendMoveOrderWithFormation_WithLock");
            }
            finally
            {
                world.WorldReaderWriterLock.ReleaseWriterLock();
            }

            return false;
        }

        /// <summary>
        /// Takes no lock, searches no path and plays no effect. Every unit therefore loses its
        /// trajectory and gets a position reset, plus a new order if its type allows one.
        /// Exceptions reach the caller.
        /// </summary>
        public static void SendMoveOrderWithFormation_WithoutLock(Common.Unit.ISendAIRequest sendAIRequest, TKillableList<TUnit> orderGroup, TList<TUnit> unitList, TVector2D targetPosition, Common.Helper.EFormationType formationType, TOrderType orderType)
        {
            PrivateSendMoveOrderWithFormation(sendAIRequest, orderGroup, unitList, targetPosition, formationType, orderType, 0, null, false);
        }

        #endregion
    }
}
