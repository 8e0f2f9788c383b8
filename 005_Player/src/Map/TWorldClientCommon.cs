/*
 * Collects what the world reports to this client and builds client-side data for each newly seen
 * unit. User, game and unit updates are queued in protected lists, and received messages are
 * queued as well, so subclasses can drain them later. The first update of a unit whose
 * UnitClientData is still null builds that data through the abstract CreateUnitClientData. The
 * same step also registers the unit with the world's moving-unit manager or vision list. Command
 * answers are executed against WorldSlave. The channel given to the constructor is passed to every
 * unit's client data as its request sender until Stop clears it.
 */
using System;
using System.Linq;


using TTrajectory = Common.Delaunay.TTrajectory;

using TGame = Common.Game.TGame;
using TUser = Common.Game.TUser;

using TUnit = Common.Unit.TUnit;
using TPeople = Common.Unit.TPeople;
using TWorld = Common.World.TWorld;
using TWorldClient = Client.Protocol.TWorldClient;
using TChannel = Client.Protocol.TChannel;
using TMessage = Common.Protocol.TMessage;



namespace Player.Map
{
    public abstract class TWorldClientCommon : TWorldClient
    {
        /// <summary>
        /// Passed as the ISendAIRequest to CreateUnitClientData. After Stop it is null, so a unit
        /// first seen after Stop gets a null sender.
        /// </summary>
        private TChannel m_Channel;
        private Boolean m_IsEditMode;

        /// <summary>
        /// The three update lists are filled through Add_IFN, while the created and message lists
        /// below use plain Add.
        /// </summary>
        protected TKillableList<TUser> m_UserUpdatedList;
        protected TKillableList<TGame> m_GameUpdatedList;
        protected TKillableList<TUnit> m_UnitUpdatedList;

        /// <summary>
        /// Units whose UnitClientData was null when their update arrived, in arrival order.
        /// </summary>
        protected TKillableList<Common.Unit.TUnit> m_UnitCreatedList;
        protected Common.Generic.TList<Common.Protocol.TMessage> m_MessageReceivedList;

        protected TChannel Channel
        {
            get
            {
                return m_Channel;
            }
        }

        protected Boolean IsEditMode
        {
            get
            {
                return m_IsEditMode;
            }
        }

        /// <summary>
        /// Called from OnUnitUpdated when the unit has no client data yet. The flags tell whether
        /// the unit moves, scans its surroundings, and can be selected, shot or used.
        /// </summary>
        protected abstract Common.Unit.TUnitClientData CreateUnitClientData(Common.Unit.TUnit unit, Common.Unit.ISendAIRequest sendAIRequest, bool isMovingUnit, bool isScanningUnit, bool isScannableUnit);


        public TWorldClientCommon(TChannel channel, Boolean isEditMode)
            : base()
        {
            m_Channel = channel;
            m_IsEditMode = isEditMode;

            m_UnitUpdatedList = new TKillableList<TUnit>();
            m_GameUpdatedList = new TKillableList<TGame>();
            m_UserUpdatedList = new TKillableList<TUser>();
            m_MessageReceivedList = new Common.Generic.TList<Common.Protocol.TMessage>();

            m_UnitCreatedList = new TKillableList<TUnit>();
        }

        /// <summary>
        /// The base is stopped first and only then is the channel dropped, so base shutdown still
        /// sees it.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
            m_Channel = null;
        }

        /// <summary>
        /// Every update queues the unit. Only a unit with null UnitClientData goes through
        /// creation. Both branches assign UnitClientData, so later updates of the same unit skip
        /// this block unless the factory returned null.
        /// </summary>
        public override void OnUnitUpdated(Common.Unit.TUnit unit)
        {
            m_UnitUpdatedList.Add_IFN(unit);

            if (unit.UnitClientData == null)
            {
                // Cas spécial création
                m_UnitCreatedList.Add(unit);

                // The `as` cast gives null if the unit type is not a TCommonUnitTypeFromTemplate,
                // and the next line then throws. Every unit type reaching this point must
                // therefore be of that type.
                Message.Unit.TCommonUnitTypeFromTemplate unitType = unit.UnitType as Message.Unit.TCommonUnitTypeFromTemplate;
                if (unitType.GetUnitTemplateData() != null)
                {
                    // Mobile
                    bool isMovingUnit = unit.UnitType.RetrieveSpeed(unit) > 0.0;

                    bool isAlwaysVisibleBecauseOfBonusMalus;
                    // Any positive vision radius makes the unit a scanner. The bonus/malus
                    // visibility flag is read but not used.
                    bool isScanningUnit = unit.UnitType.RetrieveVisionRadius(unit, out isAlwaysVisibleBecauseOfBonusMalus) > 0.0;

                    // A unit is scannable when it can be selected, shot or used. Any one of the
                    // three is enough.
                    bool isScannableUnit = unit.UnitType.IsSelectionable || unit.UnitType.IsShootable || unit.UnitType.IsUsable;

                    unit.UnitClientData = CreateUnitClientData(unit, m_Channel, isMovingUnit, isScanningUnit, isScannableUnit);

                    // Only units that both move and have ground collision are handed to the
                    // MovingUnitManager. Flying or static units stay out of it.
                    if (isMovingUnit && unitType.HasGroundCollision())
                    {
                        // Cas particulier pour la collision au sol...
                        unit.World.WorldClientData.MovingUnitManager.Add(unit);
                    }

                    if (isScanningUnit)
                    {
                        unit.World.WorldClientData.VisionUnitList.Add(unit);
                    }
                }
                else
                {
                    // Non mobile

                    bool isMovingUnit = false;

                    // Without template data the unit is never treated as moving or scanning for
                    // its client data. Its scannable flag is computed the same way as above.
                    bool isScannableUnit = unit.UnitType.IsSelectionable || unit.UnitType.IsShootable || unit.UnitType.IsUsable;

                    unit.UnitClientData = CreateUnitClientData(unit, m_Channel, isMovingUnit, false, isScannableUnit);

                    // Ajout pour les image...
                    bool isAlwaysVisibleBecauseOfBonusMalus;
                    // The vision radius is checked again here. A unit with a positive radius joins
                    // VisionUnitList even though its client data was created with isScanningUnit
                    // false.
                    if (unitType.RetrieveVisionRadius(unit, out isAlwaysVisibleBecauseOfBonusMalus) > 0.0)
                    {
                        unit.World.WorldClientData.VisionUnitList.Add(unit);
                    }
                }
            }
        }

        public override void OnGameUpdated(Common.Game.TGame game)
        {
            m_GameUpdatedList.Add_IFN(game);
        }

        public override void OnUserUpdated(Common.Game.TUser user)
        {
            m_UserUpdatedList.Add_IFN(user);
        }

        public override void OnMessageReceived(Common.Protocol.TMessage message)
        {
            m_MessageReceivedList.Add(message);
        }

        /// <summary>
        /// Each answer runs its commands atomically on WorldSlave rather than on the world passed
        /// to handlers.
        /// </summary>
        public override void OnReceive(Common.Server.TCommandAnswer commandAnswer)
        {
            commandAnswer.ExecuteAtomic(WorldSlave);
        }

        #region Auto Performance
        /// <summary>
        /// Turns the box into a closed four-corner polygon in the order Min, MinXMaxY, Max,
        /// MaxXMinY. It then adds the polygon to the world's CDT with all three flags set and
        /// ignores both polygon outputs.
        /// </summary>
        private void BlockGround(Common.Geom.TBoundingBox2D boundingBox)
        {
            Common.Delaunay.TDelaunayPolygon polygonCreated;
            Common.Delaunay.TDelaunayPolygon foundPolygon;

            Common.Geom.TPolygon2D polygon = new Common.Geom.TPolygon2D();
            polygon.AddPoint(boundingBox.Min);
            polygon.AddPoint(boundingBox.MinXMaxY);
            polygon.AddPoint(boundingBox.Max);
            polygon.AddPoint(boundingBox.MaxXMinY);
            polygon.SetOpen(false);

            WorldSlave.WorldClientData.AddPolygonToCDT_IFP(polygon, true, true, true, out polygonCreated, out foundPolygon);
        }
        #endregion
    }
}
