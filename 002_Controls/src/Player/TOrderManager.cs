/*
 * Holds the order tree that the next map order will use and turns the selection into commands sent
 * through the scene. The current tree is the default hack-and-slash tree loaded from the ODX
 * database, except between OnOrderTreeUsed picking a skill or object tree and the next SendOrder,
 * which uses that tree once and then resets to the default. FillOrderTreeList builds skill buttons
 * for a single selected unit through THelperSkill. The static
 * SendMoveOrderWithFormation_WithoutLock packs all move commands for a group into one batched
 * command.
 */
using Client.Misc;
using Common.CommandBase;
using Common.CommandProtocol;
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
using UnityEngine;

namespace Player
{
    public class TOrderManager : TSuper
    {
        /// <summary>
        /// Static throttle for the order feedback FX, shared by all instances: the last unit that
        /// played a unit-type feedback FX, and when, in UTC.
        /// </summary>
        static private DateTime m_DateLastFeedback;
        static private int m_UnitIdLastFeedback;

        private readonly TSceneWorld Scene;
        private TOrderTree m_OrderTreeHackAndSlash;
        protected TOrderTree m_CurrentOrderTree;

        /// <summary>
        /// Scratch list handed to THelperSkill while one FillOrderTreeList pass builds trees; it is
        /// emptied at the end of the pass.
        /// </summary>
        private TList<TOrderTree> m_AlreadyRegisteredOrderTreeList;

        public TOrderManager(TSceneWorld scene)
        {
            Scene = scene;
            m_OrderTreeHackAndSlash = TODX.GetSingleton().ODXDatabase.GetObject<TOrderTree>("/OrderTreeHackAndSlash");
            m_CurrentOrderTree = m_OrderTreeHackAndSlash;
            m_AlreadyRegisteredOrderTreeList = new TList<TOrderTree>();
        }

        public TOrderTree OrderTreeHackAndSlash
        {
            get { return m_OrderTreeHackAndSlash; }
        }

        public TOrderTree CurrentOrderTree
        {
            get
            {
                return m_CurrentOrderTree;
            }
            set
            {
                m_CurrentOrderTree = value;
            }
        }

        /// <summary>
        /// Acts only when exactly one unit is selected; for any other count, openList is untouched
        /// and leef stays null. When the current tree is a skill or artifact tree, that tree is
        /// returned in leef and no skill buttons are added.
        /// </summary>
        public void FillOrderTreeList(TList<TOrderTree> openList, out TOrderTree leef)
        {
            leef = null;
            if (Scene.SelectionManager.SelectedUnitList.Count == 1)
			{
				TUnit unit = Scene.SelectionManager.SelectedUnitList[0];
                if(m_CurrentOrderTree != null && m_CurrentOrderTree.IsSkillOrIsArtifact)
                {
                    leef = m_CurrentOrderTree;
                }
                else
                {
                    TList<TSkill> list = unit.UnitType.SkillListOrNull(unit, true);
                    if (list != null)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            // At most nine entries are filled from skills, counting whatever
                            // openList already held. For example, with 7 entries already in, only
                            // two more trees are added, and later skills are checked but skipped.
                            if (openList.Count < 9)
                            {
                                TSkill skill = list[i];
                                if (skill.IsAvailableForUnit(unit))
                                {
                                    TOrderTree orderTree = THelperSkill.CreateOrderTree(true, skill, m_AlreadyRegisteredOrderTreeList);
                                    if (orderTree != null)
                                    {
                                        // The new tree joins the registered list, so the factory
                                        // sees the trees built earlier in this pass.
                                        m_AlreadyRegisteredOrderTreeList.Add(orderTree);
                                        openList.Add(orderTree);
                                    }
                                }
                            }
                        }
                        // Clearing after the loop stops trees from this pass carrying into the
                        // next call.
                        m_AlreadyRegisteredOrderTreeList.Clear();
                    }
                    // A cancel button is added when the unit's current order cannot be
                    // interrupted, for the skill whose id is the first order's IntValue. It is
                    // added after the nine-entry check, so the list can reach ten, and its factory
                    // gets openList as the already-registered list.
                    if(!unit.CurrentOrderCanBeInterrupted())
                    {
                       TSkill skill = unit.UnitType.FindSkillOrNull(unit, (unit.FirstOrder as TOrderWithAll).IntValue);
                       TOrderTree orderTree = THelperSkill.CreateCancelOrderTree(true,skill, openList);
                       openList.Add(orderTree);
                     }
                }
            }
        }

        /// <summary>
        /// Shorthand with no feedback FX id, no view and no synchronous path search. With the
        /// search off, every unit takes the no-path branch below: it is stopped in place, then gets
        /// the new order if its type allows it.
        /// </summary>
        public static void SendMoveOrderWithFormation_WithoutLock(ISendAIRequest sendAIRequest, TKillableList<TUnit> orderGroup, TList<TUnit> unitList, TVector2D targetPosition, EFormationType formationType, TOrderType orderType)
        {
            SendMoveOrderWithFormation_WithoutLock(sendAIRequest, orderGroup, unitList,targetPosition, formationType, orderType, 0, null, false);
        }

        /// <summary>
        /// unitList must not be empty, since the world is read from its first unit. All commands go
        /// into one TCommandWithLocalVariable that is sent once at the end; for each unit they are
        /// added in the order trajectory, kill order, stop, create order.
        /// </summary>
        public static void SendMoveOrderWithFormation_WithoutLock(ISendAIRequest sendAIRequest, TKillableList<TUnit> orderGroup, TList<TUnit> unitList, TVector2D targetPosition, EFormationType formationType, TOrderType orderType, int idFeedbackFX, Client.View.TView viewOrNull, bool trySynchroneSearch)
        {
            TDictionary<TUnit, TVector2D> setElementToPosition = THelperFormation.BuildFormation(unitList, targetPosition, formationType, u => false);

            TWorld world = unitList[0].World;
            TCommandWithLocalVariable commandWithLocalVariable = new TCommandWithLocalVariable();
            commandWithLocalVariable.List = new TList<TCommandAtomic>();

            TList<TUnit> listOfUnitMovingLocal = new TList<TUnit>();
            // Units not yet in the moving-unit dictionary are put there for the duration of this
            // call and recorded. Only those are removed at the end, so entries added elsewhere
            // remain.
            foreach (TUnit u in unitList)
            {
                if (!u.World.WorldClientData.MovingUnitManager.CurrentlyMovingUnitDico.ContainsKey(u))
                {
                    u.World.WorldClientData.MovingUnitManager.CurrentlyMovingUnitDico[u] = u;
                    listOfUnitMovingLocal.Add(u);
                }
            }

            foreach (TUnit u in unitList)
            {
                // different is set when the current destination order matches the trajectory's
                // wanted destination and the state's position matches it too, within a tenth of
                // the scaled radius. For example, radius 2 at scale 1.5 gives a tolerance of 0.3.
                bool different = false;
                if (u.FirstOrder != null)
                {
                    double distanceMinToSamePosition = u.UnitType.RetrieveRadius() * u.Scale * 0.1;
                    if (u.FirstOrder is TOrderWithDestination && u.Trajectory != null)
                    {
                        if (((TOrderWithDestination)u.FirstOrder).Destination.IsClose(u.Trajectory.WantedDestination, distanceMinToSamePosition) && u.State != null && u.State.StateParam is TStateParamPosition)
                        {
                            if (((TStateParamPosition)u.State.StateParam).Position.IsClose(u.Trajectory.WantedDestination, distanceMinToSamePosition))
                            {
                                different = true;
                            }
                        }
                    }
                }

                TVector2D targetPositionD = setElementToPosition[u];
                double radius = u.UnitType.RetrieveRadius() * u.Scale;
                TDelaunayCurve trajectoryRailIfAny;

                bool stopUnit = false;
                bool commandAlwaysWorked;
                if (trySynchroneSearch)
                {
                    // The synchronous path search gets ten times the scaled radius and 0 as its
                    // further arguments.
                    trajectoryRailIfAny = u.SearchPath(targetPositionD, 10 * radius, 0, out commandAlwaysWorked);
                }
                else
                {
                    trajectoryRailIfAny = null;
                }

                bool submitKillOrder = false;
                if (trajectoryRailIfAny != null)
                {
                    double speed = u.GroupSpeed();
                    if (speed > 0)
                    {
                        // The new path is joined onto the existing trajectory instead of replacing
                        // it when different is set, the trajectory still has time left, and the
                        // group speed equals its speed. In that case the target becomes the
                        // trajectory's wanted destination, which the new order and its FX then
                        // use.
                        if (different && u.Trajectory != null && u.Trajectory.RemainingTime(u.World.Scheduler.GameTimeInSeconds) > 0 && speed == u.Trajectory.Speed)
                        {
                            u.Trajectory.Join(trajectoryRailIfAny, u.World.Scheduler.GameTimeInSeconds, u.Orientation2D, u.UnitType.IsLightUnit(),radius);
                            if (u.State != null && u.State.StateParam is TStateParamPosition)
                            {
                                ((TStateParamPosition)u.State.StateParam).ChangePosition(u.Trajectory.WantedDestination);
                            }

                            targetPositionD = u.Trajectory.WantedDestination;

                            TCommandSetTrajectory commandSetTrajectory = new TCommandSetTrajectory();
                            commandSetTrajectory.SetTrajectory = true;
                            commandSetTrajectory.UnitId = u.Id;
                            commandSetTrajectory.Trajectory = u.Trajectory.Save();

                            commandWithLocalVariable.List.Add(commandSetTrajectory);

                            // Here submitKillOrder true keeps the current order: no kill command
                            // is added below.
                            submitKillOrder = true;
                            stopUnit = false;
                        }
                        else
                        {
                            // Otherwise a fresh trajectory along the path, starting at the current
                            // game time, replaces the old one, and the current order is killed
                            // below.
                            u.Trajectory = null;
                            TTrajectory trajectoryPath = new TTrajectory(trajectoryRailIfAny.End);
                            trajectoryPath.Init(trajectoryRailIfAny, u.World.Scheduler.GameTimeInSeconds, speed, u.Orientation2D, u.UnitType.IsLightUnit(), radius);
                            u.Trajectory = trajectoryPath;
                            TCommandSetTrajectory commandSetTrajectory = new TCommandSetTrajectory();
                            commandSetTrajectory.SetTrajectory = true;
                            commandSetTrajectory.UnitId = u.Id;
                            commandSetTrajectory.Trajectory = trajectoryPath.Save();

                            commandWithLocalVariable.List.Add(commandSetTrajectory);

                            submitKillOrder = false;
                            stopUnit = false;
                        }
                    }
                    else
                    {
                        // A zero or negative group speed is treated like having no path, and the
                        // unit is stopped where it is.
                        u.Trajectory = null;

                        submitKillOrder = true;
                        stopUnit = true;
                    }
                }
                else
                {
                    u.Trajectory = null;

                    submitKillOrder = true;
                    stopUnit = true;
                }


                // A kill command is added only when submitKillOrder is false and the unit has an
                // order, which happens only after a freshly built trajectory.
                if (u.FirstOrder != null && !submitKillOrder)
                {
                    TCommandKillOrder commandKillOrder = new TCommandKillOrder();
                    commandKillOrder.UnitId = u.Id;
                    commandWithLocalVariable.List.Add(commandKillOrder);
                }

                if (stopUnit)
                {
                    TCommandSetMatrix commandMatrix = new TCommandSetMatrix();
                    commandMatrix.UnitId = u.Id;
                    commandMatrix.Position2D = u.Position2D;
                    commandMatrix.SetMasterPosition2D = true;
                    commandWithLocalVariable.List.Add(commandMatrix);
                }

                // Order types the unit type does not allow get no create command, but the
                // trajectory, kill or stop commands above are still sent.
                if (u.UnitType.AllowedOrderTypeList().Contains(orderType))
                {
                    TCommandCreateOrder commandCreateOrder = new TCommandCreateOrder(u.Id);
                    commandCreateOrder.OrderType = orderType;
                    commandCreateOrder.SetOtherUnitInOrderGroupOrNull(orderGroup);
                    commandCreateOrder.ReceivedTime = u.World.Scheduler.GameTimeInSeconds;
                    if (viewOrNull != null)
                    {
                        // The target FX plays unless the same unit already got a unit-type
                        // feedback less than 30 seconds ago; with such an FX, ordering one unit
                        // twice 10 s apart plays feedback only the first time. The throttle is
                        // updated only when the unit type has its own FX, so units without one
                        // play the target FX every time.
                        if(m_UnitIdLastFeedback != u.Id || m_DateLastFeedback < DateTime.UtcNow.AddSeconds(-30) )
                        {
                            TMobile mobile = new TMobile();
                            viewOrNull.PlayFX_IFP(idFeedbackFX, targetPositionD, new TVector2D(1, 0), 1, new TVector2D(1, 1), null, world, false, out mobile);
                            if (u.UnitType.RetrieveOnNewOrderFXFeedbackCommand_OrZero() != 0)
                            {
                                m_UnitIdLastFeedback = u.Id;
                                m_DateLastFeedback = DateTime.UtcNow;
                                viewOrNull.PlayFX_IFP(u.UnitType.RetrieveOnNewOrderFXFeedbackCommand_OrZero(), targetPositionD, new TVector2D(1, 0), 1, new TVector2D(1, 1), null, world, false, out mobile);
                            }
                        }
                    }

                    commandCreateOrder.SetDestination(targetPositionD);
                    commandWithLocalVariable.List.Add(commandCreateOrder);
                }
            }

            // Entries added by this call are removed before the batch is sent.
            foreach (TUnit u in listOfUnitMovingLocal)
            {
                u.World.WorldClientData.MovingUnitManager.CurrentlyMovingUnitDico.Remove(u);
            }

            sendAIRequest.SendAIRequest(commandWithLocalVariable);
        }


        /// <summary>
        /// A skill or object button was pressed. The tree becomes the current one; when it runs at
        /// once for the single selected unit, its order is sent now on its target (or the unit
        /// itself), else it waits for the next order given on the map.
        /// </summary>
        public void OnOrderTreeUsed(TOrderTree orderTree)
        {
            m_CurrentOrderTree = orderTree;
            if (Scene.SelectionManager.SelectedUnitList.Count == 1)
            {
                TUnit unit = Scene.SelectionManager.SelectedUnitList[0];
                TUnit target;
                if (orderTree.IsDirectExecution(unit, TLoaderSingleton.GetSingleton().RessourceLoader, out target))
                {
                    // target itself, which may be null, is passed as the unit; only the position
                    // falls back to the selected unit's own.
                    TUnit targetUnit = target ?? unit;
                    SendOrder(target, targetUnit.Position2D, true);
                }
            }
        }

        /// <summary>
        /// Both branches send to the whole selection, as both the order group and the unit list, in
        /// line formation. With the default tree, its own result is returned. Any other tree is
        /// used once, the current tree goes back to the default, and true is returned whatever that
        /// tree reported.
        /// </summary>
        public bool SendOrder(TUnit targetUnit, TVector2D targetPosition, bool feedback)
        {
            bool ret;
            if (m_CurrentOrderTree == m_OrderTreeHackAndSlash)
            {
                ret = m_OrderTreeHackAndSlash.SendOrder((ISendAIRequest)Scene, Scene.SelectionManager.SelectedUnitList, Scene.SelectionManager.SelectedUnitList, targetUnit, targetPosition, EFormationType.Line,
                    Scene.View, TLoaderSingleton.GetSingleton().RessourceLoader, feedback);
            }
            else
            {
                ret = m_CurrentOrderTree.SendOrder((ISendAIRequest)Scene, Scene.SelectionManager.SelectedUnitList, Scene.SelectionManager.SelectedUnitList, targetUnit, targetPosition, EFormationType.Line,
                    Scene.View, TLoaderSingleton.GetSingleton().RessourceLoader, feedback);
                m_CurrentOrderTree = m_OrderTreeHackAndSlash;
                ret = true;
            }
            return ret;
        }
    }
}
