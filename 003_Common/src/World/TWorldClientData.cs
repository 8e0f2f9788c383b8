/*
 * Holds one client's working state for a game world: two constrained Delaunay triangulations of
 * obstacles (one for light units, and one for heavy units only when the world has heavy units),
 * spatial unit grids, vision and mobile-world lists, and managers for moving units, path searches
 * and scanners. Collision queries skip flying units, then ask the moving unit manager, then the
 * triangulation picked by unit type. Path searching first moves origin and destination out of
 * obstacles, then runs bounded hex searches for short moves and a triangulation path search for
 * long ones. OnSizeChange builds the triangulations from the world size and Stop drops them.
 * Restricted collision spaces come from a locked pool, and each Prepare call must be paired with a
 * Release.
 */
using System;
using Common.Base;
using Common.CommandBase;
using Common.CommandIAClient;
using Common.Delaunay;
using Common.Filter;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.RayTrace;
using Common.RealTime;
using Common.Service;
using Common.Unit;
using Common.Interface;
using Common.Server;

namespace Common.World
{
    /// <summary>
    /// Abstract base for the client side of a world; subclasses supply the view, ping measurement,
    /// effect playback, minimap blips and text messages, while the collision methods here serve as
    /// the ICollisionTester implementation.
    /// </summary>
    public abstract class TWorldClientData: TSuper, ICollisionTester
    {
        private ILog m_Logger;
        /// <summary>
        /// Set by Stop; once true, polygon insertions and removals on the triangulations do
        /// nothing.
        /// </summary>
        private bool m_IsStopped = false;
        private TWorld m_WorldSlave;
        /// <summary>
        /// Index passed to GetPlayerPeople to find the local player's people; set in the
        /// constructor and again by InitWithMapConfig.
        /// </summary>
        private int m_PlayerPeopleIndice;
        /// <summary>
        /// Stays null until InitWithMapConfig; while null, IsUnitMasteredHere returns true only for
        /// the local player's own units.
        /// </summary>
        private TScenarioType m_ScenarioType;

        /// <summary>
        /// When false, the heavy triangulation is never built and GetCDT always returns the light
        /// one.
        /// </summary>
        public readonly bool HasHeavyUnits;
        /// <summary>
        /// Both triangulations are null until OnSizeChange runs with a non-zero world size, and
        /// again after Stop.
        /// </summary>
        private TDelaunayConstraintTriangulation m_CDTHeavyUnit;
        private TDelaunayConstraintTriangulation m_CDTLightUnit;
        private TRayTracer m_RayTracer;
        public readonly TMovingUnitManager MovingUnitManager;
        public readonly TSearchPathManager SearchPathManager;
        public readonly TScannerManager ScannerManager;

        /// <summary>
        /// Latency per other player, rebuilt in full by OtherPlayerLatencyList.
        /// </summary>
        public readonly TDictionary<TPeople, double> DicoOtherPlayerLatency;

        private TKillableList<TUnit> m_VisionUnitList;
        private TKillableList<TMobileWorld> m_MobileWorldList;

        private IIsPositionVisible m_IsPositionVisible;
        private IIsInScreen m_IsInScreen;

        /// <summary>
        /// Searched by FillWithAllUnitInRadius; the editor grid is built with a finer constructor
        /// value of 0.1 instead of 1.
        /// </summary>
        private IGIS<TUnit> m_ScannableUnitGrid;
        private IGIS<TUnit> m_AllUnitGridForEditor;

        /// <summary>
        /// Null means no category is hidden, so CanBeRendered returns true for all of them.
        /// </summary>
        private TList<EUnitTypeSelectionCategory> m_HiddenListOrNull = null;

        /// <summary>
        /// Holds the avatar's target through a TKillableRef, which the AvatarCurrentTarget property
        /// reads and writes.
        /// </summary>
        private TKillableRef<TUnit> m_AvatarCurrentTargetRef;

        public readonly TDictionary<TString, TSuper> DicoFree;

        public abstract TSuper ViewAsSuper { get; }

        public abstract double MinHalfPing { get; }
        public abstract TMeanTimeCalculator MeanTimeCalculatorHalfPingOrNull { get; }
        public abstract void AddPing(double halfPingMs, bool isReal);

        /// <summary>
        /// Pool of reusable restricted collision spaces; Prepare and Release both lock on it before
        /// touching it.
        /// </summary>
        private TList<TRestrictedCollisionSpace> m_Cache;

        public abstract TRuntimeCmd PlayFX_IFP(TCommand command, TVector2D position2D, TVector2D orientation2D, double scale, TVector2D defaultSize, TPeople launcherPeople, bool launchEvenIfInvisible = false);

        public abstract TKillable PlayMinimapBlip_IFP(TMinimapBlip minimapBlip, TVector2D position2D, TPeople launcherPeople);

        public abstract void DisplayTextMessage(string translatedText, TColor color, TVector2D positionOnMapOrZero);

		protected TWorld WorldSlave
		{
			get{ return m_WorldSlave; }
		}

        /// <summary>
        /// Replaces the player index given to the constructor and sets the scenario that
        /// IsUnitMasteredHere uses to share out unit ownership.
        /// </summary>
        public void InitWithMapConfig(int playerPeopleIndice, TScenarioType scenarioType)
        {
            this.m_PlayerPeopleIndice = playerPeopleIndice;
            this.m_ScenarioType = scenarioType;
        }

        /// <summary>
        /// Returns the raw light or heavy triangulation, which can be null before OnSizeChange,
        /// after Stop, or for heavy units when HasHeavyUnits is false.
        /// </summary>
        public TDelaunayConstraintTriangulation _GetCDTHeavyNotSynchronized_WARNING()
        {
            return this.m_CDTHeavyUnit;
        }

        public TDelaunayConstraintTriangulation _GetCDTLightNotSynchronized_WARNING()
        {
            return this.m_CDTLightUnit;
        }

        public TRayTracer RayTracer
        {
            get { return this.m_RayTracer; }
        }

        public TKillableList<TUnit> VisionUnitList
        {
            get { return this.m_VisionUnitList; }
        }

        public TKillableList<TMobileWorld> MobileWorldList
        {
            get { return this.m_MobileWorldList; }
        }

        public IIsPositionVisible IsPositionVisible
        {
            get { return this.m_IsPositionVisible; }
        }

        public IIsInScreen IsInScreen
        {
            get { return this.m_IsInScreen; }
        }

        public IGIS<TUnit> ScannableUnitGrid
        {
            get { return this.m_ScannableUnitGrid; }
        }

        public IGIS<TUnit> AllUnitGridForEditor
        {
            get { return this.m_AllUnitGridForEditor; }
        }

        public TList<EUnitTypeSelectionCategory> HiddenList
        {
            get { return this.m_HiddenListOrNull; }
            set { this.m_HiddenListOrNull = value; }
        }

        public TUnit AvatarCurrentTarget
        {
            get { return this.m_AvatarCurrentTargetRef.Get(); }
            set { this.m_AvatarCurrentTargetRef.Set(value); }
        }

        /// <summary>
        /// The triangulations are not built here; they are null until OnSizeChange runs with a
        /// non-zero world size.
        /// </summary>
        public TWorldClientData(bool hasHeavyUnits, TWorld worldSlave, int playerPeopleIndice, ILog logger)
        {
            this.HasHeavyUnits = hasHeavyUnits;

            this.DicoFree = new TDictionary<TString, TSuper>();
            this.m_AvatarCurrentTargetRef = new TKillableRef<TUnit>();

            this.m_Logger = logger;
            this.m_PlayerPeopleIndice = playerPeopleIndice;
            this.m_WorldSlave = worldSlave;
            this.m_VisionUnitList = new TKillableList<TUnit>();
            this.m_ScannableUnitGrid = new TBoundingBox2DTree<TUnit>(1);
            this.m_AllUnitGridForEditor = new TBoundingBox2DTree<TUnit>(0.1);
            this.m_RayTracer = new TRayTracer(worldSlave);
            this.DicoOtherPlayerLatency = new TDictionary<TPeople, double>();
            this.MovingUnitManager = new TMovingUnitManager(logger, this.m_WorldSlave);
            this.SearchPathManager = new TSearchPathManager(worldSlave, logger);
            this.ScannerManager = new TScannerManager(worldSlave);
            this.m_Cache = new TList<TRestrictedCollisionSpace>();
            this.m_MobileWorldList = new TKillableList<TMobileWorld>();

        }

        public void Start()
        {
            this.SearchPathManager.Start();
            this.ScannerManager.Start();
        }

        /// <summary>
        /// The flag is set first so that polygon add and remove calls arriving after this point
        /// become no-ops and do not touch the triangulations, which are nulled below.
        /// </summary>
        public void Stop()
        {
            m_IsStopped = true;
            this.SearchPathManager.Stop();
            this.ScannerManager.Stop();
            this.m_CDTHeavyUnit = null;
            this.m_CDTLightUnit = null;
            this.MobileWorldList.KillAllElements();
        }

        /// <summary>
        /// PeopleId, People and PeopleOrNull all do the same lookup by the stored player index;
        /// PeopleOrNull adds no null handling of its own.
        /// </summary>
        public int PeopleId
        {
            get
            {
                TPeople tmp = this.m_WorldSlave.GetPlayerPeople(this.m_PlayerPeopleIndice);
                return tmp.Id;
            }
        }

        public TPeople People
        {
            get
            {
                TPeople tmp = this.m_WorldSlave.GetPlayerPeople(this.m_PlayerPeopleIndice);
                return tmp;
            }
        }

        public TPeople PeopleOrNull
        {
            get
            {
                TPeople tmp = this.m_WorldSlave.GetPlayerPeople(this.m_PlayerPeopleIndice);
                return tmp;
            }
        }

        public void SetIsPositionVisible(IIsPositionVisible isPositionVisible)
        {
            this.m_IsPositionVisible = isPositionVisible;
        }

        public void SetIsInScreen(IIsInScreen isInScreen)
        {
            this.m_IsInScreen = isInScreen;
        }

        /// <summary>
        /// Every unit in the world gets OnStopped before the triangulations are replaced and
        /// OnStarted after. Both grids span (0,0) to the world size, with the other two arguments
        /// taken from the shorter side: for a 2000 x 1000 world they are 1000/100 = 10 and 1000/1E9
        /// = 1E-6. A zero size leaves both triangulations null.
        /// </summary>
        internal void OnSizeChange()
        {
            foreach (TUnit unit in this.m_WorldSlave.UnitList)
                unit.UnitClientData.OnStopped();
            
            if (!this.m_WorldSlave.Size.IsZero())
            {
                if (this.HasHeavyUnits)
                    this.m_CDTHeavyUnit = new TDelaunayConstraintTriangulation(0, 0, this.m_WorldSlave.Size.X, this.m_WorldSlave.Size.Y, Math.Min(this.m_WorldSlave.Size.X, this.m_WorldSlave.Size.Y) / 100.0, Math.Min(this.m_WorldSlave.Size.X, this.m_WorldSlave.Size.Y) / 1E9);
                this.m_CDTLightUnit = new TDelaunayConstraintTriangulation(0, 0, this.m_WorldSlave.Size.X, this.m_WorldSlave.Size.Y, Math.Min(this.m_WorldSlave.Size.X, this.m_WorldSlave.Size.Y) / 100.0, Math.Min(this.m_WorldSlave.Size.X, this.m_WorldSlave.Size.Y) / 1E9);
            }
            else
            {
                this.m_CDTHeavyUnit = null;
                this.m_CDTLightUnit = null;
            }

            foreach (TUnit unit in this.m_WorldSlave.UnitList)
                unit.UnitClientData.OnStarted();
        }

        /// <summary>
        /// Light units, and every unit when the world has no heavy units, use the light
        /// triangulation; the result can be null, so callers check it.
        /// </summary>
        private TDelaunayConstraintTriangulation GetCDT(TUnitType unitType)
        {
            if (unitType.IsLightUnit() || this.HasHeavyUnits == false)
                return this.m_CDTLightUnit;
            else
                return this.m_CDTHeavyUnit;
        }

        private TDelaunayConstraintTriangulation GetCDT(TUnit unit)
        {
            return this.GetCDT(unit.UnitType);
        }

        public bool IsSamePositionWithGranularity(TUnit unit, TVector2D position1, TVector2D position2)
        {
            return this.GetCDT(unit).IsSamePositionWithGranularity(position1, position2);
        }

        /// <summary>
        /// Moving units are checked before static obstacles, so a hit there returns the manager's
        /// collision unit and closest point. A static hit reports a null unit. Flying units never
        /// collide.
        /// </summary>
        public bool IsCollision(TUnit unit, TVector2D position, bool isForSearch, bool needClosestConstraintPoint, TRestrictedCollisionSpace restrictedCollisionSpaceOrNull, out TVector2D closestConstraintPoint, out TUnit unitWithCollision)
        {
            if (unit.UnitType.IsFlying())
            {
                closestConstraintPoint = TVector2D.Null;
                unitWithCollision = null;
                return false;
            }

            bool result = this.MovingUnitManager.IsCollision(unit, position, isForSearch, restrictedCollisionSpaceOrNull, out closestConstraintPoint, out unitWithCollision);
            if (result)
                return true;

            TDelaunayConstraintTriangulation cdt = this.GetCDT(unit);
            // With no triangulation, only the moving-unit check applies, and
            // closestConstraintPoint keeps whatever the manager returned.
            if (cdt != null)
            {
                // Normal checks shrink the unit radius by 5% and searches grow it by 5%, so a
                // searched position keeps a margin that normal movement does not need. For
                // example, radius 2 at scale 1.5 gives 2.85 normally and 3.15 when searching.
                double multiplicateur = 0.95;
                if (isForSearch)
                    multiplicateur = 1.05;

                if (cdt.IsPointNearConstraint(position, multiplicateur * unit.UnitType.RetrieveRadius() * unit.Scale, needClosestConstraintPoint, restrictedCollisionSpaceOrNull, out closestConstraintPoint))
                {
                    unitWithCollision = null;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks a straight move from start to end against moving units, then against static
        /// obstacles, using the same 0.95 and 1.05 radius factors as the point check.
        /// </summary>
        public bool IsCollision(TUnit unit, TVector2D startPosition, TVector2D endPosition, bool isForSearch, TRestrictedCollisionSpace restrictedCollisionSpaceOrNull)
        {
            if (unit.UnitType.IsFlying())
            {
                return false;
            }

            bool result = this.MovingUnitManager.IsCollision(unit, startPosition, endPosition, isForSearch, restrictedCollisionSpaceOrNull);
            if (result)
                return true;

            TDelaunayConstraintTriangulation cdt = this.GetCDT(unit);
            if (cdt != null)
            {
                double multiplicateur = 0.95;
                if (isForSearch)
                    multiplicateur = 1.05;

                double radius = multiplicateur * unit.UnitType.RetrieveRadius() * unit.Scale;
                result = cdt.IsSegmentNearConstraint(startPosition, endPosition, radius, restrictedCollisionSpaceOrNull);
                return (result);
            }
            return false;
        }

        /// <summary>
        /// Point check that asks for no closest constraint point and discards both out values.
        /// </summary>
        public bool IsCollision(TUnit unit, TVector2D position, bool isForSearch, TRestrictedCollisionSpace restrictedCollisionSpaceOrNull)
        {
            TVector2D closestConstraintPointOnStaticTerrain;
            TUnit unitWithCollision;
            return this.IsCollision(unit, position, isForSearch, false, restrictedCollisionSpaceOrNull, out closestConstraintPointOnStaticTerrain, out unitWithCollision);
        }

        /// <summary>
        /// Point check for a unit type and scale with no unit instance, for positions not yet
        /// occupied by a unit; it follows the same order and radius factors as the unit version.
        /// </summary>
        public bool IsCollision(TUnitType unitType, TVector2D position, double scale, bool isForSearch, TRestrictedCollisionSpace restrictedCollisionSpaceOrNull)
        {
            if (unitType.IsFlying())
            {
                return false;
            }

            TVector2D closestConstraintPointOnStaticTerrain;
            TUnit unitWithCollision;
            bool result = this.MovingUnitManager.IsCollision(unitType, position, scale, isForSearch, restrictedCollisionSpaceOrNull, out closestConstraintPointOnStaticTerrain, out unitWithCollision);
            if (result)
                return true;

            TDelaunayConstraintTriangulation cdt = this.GetCDT(unitType);
            if (cdt != null)
            {
                double multiplicateur = 0.95;
                if (isForSearch)
                    multiplicateur = 1.05;

                if (cdt.IsPointNearConstraint(position, multiplicateur * unitType.RetrieveRadius() * scale, false, restrictedCollisionSpaceOrNull, out closestConstraintPointOnStaticTerrain))
                {
                    unitWithCollision = null;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Takes a pooled space if one is free, otherwise builds one for the box, then fills it
        /// from the static triangulation (when it exists) and from the moving unit manager, which
        /// also receives unitOrNull. The caller must hand it back through
        /// ReleaseRestrictedCollisionSpace.
        /// </summary>
        public TRestrictedCollisionSpace PrepareRestrictedCollisionSpace(TUnit unitOrNull, TUnitType unitType, TBoundingBox2D boundingBox)
        {
            TRestrictedCollisionSpace restrictedCollisionSpace = null;

            lock (this.m_Cache)
                if (this.m_Cache.Count > 0)
                    restrictedCollisionSpace = this.m_Cache.RemoveLastAndReturnIt();

            if (restrictedCollisionSpace == null)
                restrictedCollisionSpace = new TRestrictedCollisionSpace(boundingBox);

            if (this.GetCDT(unitType) != null)
                this.GetCDT(unitType).FillRestrictedCollisionSpace(restrictedCollisionSpace);

            this.MovingUnitManager.FillRestrictedCollisionSpace(restrictedCollisionSpace, unitOrNull);

            return restrictedCollisionSpace;
        }

        /// <summary>
        /// Clears the space before returning it to the pool; the caller must not use it afterwards.
        /// </summary>
        public void ReleaseRestrictedCollisionSpace(TRestrictedCollisionSpace restrictedCollisionSpace)
        {
            restrictedCollisionSpace.Clear();
            lock (this.m_Cache)
                this.m_Cache.Add(restrictedCollisionSpace);
        }

        /// <summary>
        /// A box query on the scannable grid selects candidates, then an exact test keeps units
        /// whose circle touches the search circle. For radius 5, a unit of radius 1 at scale 2 is
        /// kept up to distance 7. Results are appended and the list is not cleared.
        /// </summary>
        public void FillWithAllUnitInRadius(TList<TUnit> list, TVector2D center, double radius, TUnitFilterBase filterOrNull)
        {
            foreach (TUnit unit in this.m_ScannableUnitGrid.Select(new TBoundingBox2D(center, radius)))
            {
                if (THelperGeom.Distance2D(center, unit.Position2D) <= radius + unit.UnitType.RetrieveRadius() * unit.Scale)
                {
                    if (filterOrNull == null || filterOrNull.KeepUnit(unit))
                        list.Add(unit);
                }
            }
        }

        /// <summary>
        /// Decides whether this client is responsible for a unit. Its own units always count, and
        /// every unit counts in a one-player scenario. Otherwise units of an active player (a
        /// player who has not ended the game) belong to that player. Units of other owners are
        /// shared among active players by unit Id modulo their count, matched against the local
        /// player's position in that order.
        /// </summary>
        internal bool IsUnitMasteredHere(TUnit unit)
        {
            if (this.PeopleId == unit.People.Id)
                return true;

            if (this.m_ScenarioType != null)
            {
                if (this.m_ScenarioType.NbPlayerMax() == 1)
                    return true;

                TPeople people = this.m_WorldSlave.GetPeopleFromId(this.PeopleId);
                int index = -1;
                int i = 0;
                for (int j = 0; j < this.m_WorldSlave.PeopleList.Count; ++j)
                {
                    TPeople p = this.m_WorldSlave.PeopleList[j];
                    if (p.IsPlayer && !this.m_WorldSlave.EndedGamePeopleList.Contains(p))
                    {
                        if (p == unit.People)
                            return false;

                        if (p == people)
                            index = i;

                        ++i;
                    }
                }

                // Example: with 3 active players and the local one at position 1, unit Id 7 gives
                // 7 % 3 = 1, so it is mastered here. If the local player is not active, index
                // stays -1 and nothing matches.
                return ((i > 0) && ((unit.Id % i) == index));
            }

            return false;
        }

        /// <summary>
        /// Builds a temporary restricted space of radius 1 around the position for the polygon test
        /// and releases it before returning.
        /// </summary>
        public bool IsPointInAConstraintPolygon(TUnitType unitType, TVector2D position, TRestrictedCollisionSpace restrictedCollisionSpaceOrNull)
        {
            if (unitType.IsFlying())
            {
                return false;
            }

            TDelaunayConstraintTriangulation cdt = this.GetCDT(unitType);
            if (cdt != null)
            {
                TRestrictedCollisionSpace restrictedCollisionSpace = this.PrepareRestrictedCollisionSpace(null, unitType, new TBoundingBox2D(position, 1));
                bool result = this.GetCDT(unitType).IsPointInAConstraintPolygon(position, restrictedCollisionSpace);
                this.ReleaseRestrictedCollisionSpace(restrictedCollisionSpace);
                return (result);
            }
            else
                return false;
        }

        /// <summary>
        /// Flying types keep the given position and succeed. Otherwise a candidate is accepted only
        /// if it is free with the search margin and, when a filter is given, the filter also
        /// accepts it. Without a triangulation the position is returned unchanged with false.
        /// </summary>
        public bool FindClosestFreePosition(TUnitType unitType, TVector2D position, double scale, double radius, double radiusLimit, out TVector2D modifiedOrigin, Func<TVector2D, TRestrictedCollisionSpace, bool> additionalFilterOnPositionOrNull)
        {
            if (unitType.IsFlying())
            {
                modifiedOrigin = position;
                return true;
            }
            TRestrictedCollisionSpace restrictedCollisionSpace = this.PrepareRestrictedCollisionSpace(null, unitType, new TBoundingBox2D(position, radiusLimit));

            TDelaunayConstraintTriangulation cdt = this.GetCDT(unitType);
            bool result;
            if (cdt != null)
                result = this.GetCDT(unitType).FindClosestPointOutsideConstraint(position, position, radius, radiusLimit, (v, r) => additionalFilterOnPositionOrNull != null ? (!this.IsCollision(unitType, v, scale, true, r) && additionalFilterOnPositionOrNull(v, r)) : !this.IsCollision(unitType, v, scale, true, r), restrictedCollisionSpace, out modifiedOrigin);
            else
            {
                modifiedOrigin = position;
                result = false;
            }

            // Released on both branches so the pooled space always returns to the pool.
            this.ReleaseRestrictedCollisionSpace(restrictedCollisionSpace);

            return (result);
        }

        /// <summary>
        /// Runs one hex path search with a step of unit radius times stepMultiplicator, and records
        /// success or failure on the SearchPathManager counters. Returns the waypoint list or null.
        /// </summary>
        private TList<TVector2D> HexaSearch(TUnit unit, TVector2D origin, TVector2D destination, double limitRadius, int maxIteration, double stepMultiplicator)
        {
            double radius = unit.UnitType.RetrieveRadius() * unit.Scale;
            TPerf.Start("HexaHexa2");

            THexaSearchSimple hexaSimple = new THexaSearchSimple(true, origin, unit.Orientation2D, destination, radius * stepMultiplicator, this);
            TList<TVector2D> resultList = hexaSimple.SearchPath(unit, maxIteration);
            hexaSimple.Release();

            TPerf.Stop("HexaHexa2");

            if (resultList != null)
            {
                this.SearchPathManager.IncHexaSearchSucceed();
            }
            else
            {
                this.SearchPathManager.IncHexaSearchFailed();
            }

            return resultList;
        }

        /// <summary>
        /// Searches outward from the unit's own position, pushed toward the destination, with the
        /// radius widened by 10%; flying units keep their position and succeed.
        /// </summary>
        public bool FindClosestPointOutsideConstraint(TUnit unit, TVector2D destination, double radius, double radiusLimit, out TVector2D modifiedOrigin)
        {
            if (unit.UnitType.IsFlying())
            {
                modifiedOrigin = unit.Position2D;
                return true;
            }

            TRestrictedCollisionSpace restrictedCollisionSpace = this.PrepareRestrictedCollisionSpace(null, unit.UnitType, new TBoundingBox2D(unit.Position2D, radiusLimit));

            bool result = this.GetCDT(unit.UnitType).FindClosestPointOutsideConstraint(unit.Position2D, destination, 1.1 * radius, radiusLimit, (v, r) => !this.IsCollision(unit, v, true, r), restrictedCollisionSpace, out modifiedOrigin);
            this.ReleaseRestrictedCollisionSpace(restrictedCollisionSpace);

            return (result);
        }

        /// <summary>
        /// Returns a path curve for the unit, or null. destination is overwritten with the adjusted
        /// free point, and originAndDestinationFound reports whether both endpoints could be placed
        /// outside obstacles.
        /// </summary>
        internal TDelaunayCurve SearchPath(TUnit unit, TVector2D destination, double limitRadius, int nbAttempt, out bool originAndDestinationFound)
        {
            double radius = unit.UnitType.RetrieveRadius() * unit.Scale;
            if (unit.UnitType.IsFlying())
            {
                originAndDestinationFound = true;
                return new TDelaunayCurve(unit.Position2D, destination, radius);
            }

            TDelaunayPath delaunayPath = null;

            // The search radius is capped at 10% of each world side and turned from 0 into 0.01. A
            // 500 x 300 world turns 40 into 30.
            if (limitRadius > (0.1 * unit.World.Size.X))
                limitRadius = (0.1 * unit.World.Size.X);
            if (limitRadius > (0.1 * unit.World.Size.Y))
                limitRadius = (0.1 * unit.World.Size.Y);
            if (limitRadius == 0)
                limitRadius = 0.01;

            TVector2D originNew;
            // Long-pathfinding units have both origin and destination moved to free points, each
            // with its own pooled space; both moves must succeed.
            if (unit.UnitType.AllowLongPathfinding())
            {
                TPerf.Start("TUnit.SearchPath A");
                TPerf.Start("TUnit.SearchPath A1");

                originAndDestinationFound = false;

                TRestrictedCollisionSpace restrictedCollisionSpace1 = this.PrepareRestrictedCollisionSpace(unit, unit.UnitType, new TBoundingBox2D(unit.Position2D, limitRadius));
                TPerf.Stop("TUnit.SearchPath A1");
                TPerf.Start("TUnit.SearchPath A2");

                bool result1 = this.GetCDT(unit).FindClosestPointOutsideConstraint(unit.Position2D, destination, 1.1 * radius, limitRadius, (v, r) => !this.IsCollision(unit, v, true, r), restrictedCollisionSpace1, out originNew);

                this.ReleaseRestrictedCollisionSpace(restrictedCollisionSpace1);

                TPerf.Stop("TUnit.SearchPath A2");
                TPerf.Start("TUnit.SearchPath A3");
                TRestrictedCollisionSpace restrictedCollisionSpace2 = this.PrepareRestrictedCollisionSpace(unit, unit.UnitType, new TBoundingBox2D(destination, limitRadius));
                TPerf.Stop("TUnit.SearchPath A3");
                TPerf.Start("TUnit.SearchPath A4");

                bool result2 = this.GetCDT(unit).FindClosestPointOutsideConstraint(destination, unit.Position2D, 1.1 * radius, limitRadius, (v, r) => !this.IsCollision(unit, v, true, r), restrictedCollisionSpace2, out destination);
                originAndDestinationFound = result1 && result2;

                this.ReleaseRestrictedCollisionSpace(restrictedCollisionSpace2);
                TPerf.Stop("TUnit.SearchPath A4");
                TPerf.Stop("TUnit.SearchPath A");
            }
            else
            {
                // Other units cap the radius at 3, move only the destination with a step of at
                // least limitRadius / 5, use no restricted space, and keep their current position
                // as origin.
                if (limitRadius > 3)
                    limitRadius = 3;
                TPerf.Start("TUnit.SearchPath a");
                originAndDestinationFound = this.GetCDT(unit).FindClosestPointOutsideConstraint(destination, unit.Position2D, Math.Max(1.1 * radius, limitRadius / 5.0), limitRadius, (v, r) => !this.IsCollision(unit, v, true, r), null, out destination);
                originNew = unit.Position2D;
                TPerf.Stop("TUnit.SearchPath a");
            }

            TList<TVector2D> resultList = null;

            if (originAndDestinationFound)
            {
                // Hex search is used only on the first attempt with distinct endpoints, and only
                // when they are under 10 apart or the unit lacks long pathfinding.
                if (nbAttempt == 0 && !originNew.IsEqual(destination))
                {
                    if (THelperGeom.Distance2D(originNew, destination) < 10 || unit.UnitType.AllowLongPathfinding() == false)
                    {
                        TPerf.Start("TUnit.SearchPath B");

                        int hexaSearchMaxIteration;
                        // Iteration budget grows with distance: arcade mode uses 100 plus 10 per
                        // unit of distance, capped at 200; otherwise 200 plus 80 per unit, capped
                        // at 800. At distance 5 that is 150 and 600.
                        if (unit.World.IsArcadeMode)
                        {
                            hexaSearchMaxIteration = 100 + (int)(100 * THelperGeom.Distance2D(originNew, destination) / 10);
                            if (hexaSearchMaxIteration > 200)
                                hexaSearchMaxIteration = 200;
                        }
                        else
                        {
                            hexaSearchMaxIteration = 200 + (int)(800 * THelperGeom.Distance2D(originNew, destination) / 10);
                            if (hexaSearchMaxIteration > 800)
                                hexaSearchMaxIteration = 800;
                        }

                        // Tries coarse steps (3 radii) and then fine steps with 100 iterations.
                        // Only long-pathfinding units get two more tries with the distance-based
                        // budget.
                        resultList = this.HexaSearch(unit, originNew, destination, limitRadius, 100, 3);
                        if (resultList == null)
                            resultList = this.HexaSearch(unit, originNew, destination, limitRadius, 100, 1);
                        if (resultList == null && unit.UnitType.AllowLongPathfinding())
                            resultList = this.HexaSearch(unit, originNew, destination, limitRadius, hexaSearchMaxIteration, 3);
                        if (resultList == null && unit.UnitType.AllowLongPathfinding())
                            resultList = this.HexaSearch(unit, originNew, destination, limitRadius, hexaSearchMaxIteration, 1);

                        TPerf.Stop("TUnit.SearchPath B");

                        if (resultList != null)
                        {
                            // The hex waypoints become a curve from the first to the last point,
                            // with each point in between added as a turn.
                            TDelaunayCurve curve = new TDelaunayCurve(resultList[0], resultList[resultList.Count - 1], 0);
                            for (int i = 1; i < resultList.Count - 1; ++i)
                                curve.AddTurn(resultList[i], false);
                            return curve;
                        }
                        // A hex search failure returns null here, with no fallback to the
                        // triangulation search.
                        return null;
                    }
                }

                // Reached on later attempts, for long moves, or when origin and destination
                // coincide; the triangulation search uses a 5% wider radius and 100 or 1000
                // iterations.
                if (unit.UnitType.AllowLongPathfinding())
                {
                    int maxIteration;
                    if (unit.World.IsArcadeMode)
                        maxIteration = 100;
                    else
                        maxIteration = 1000;

                    long before = TPerf.TickGenerator.GetCurrentTick();
                    try
                    {
                        TPerf.Start("TUnit.SearchPath C");

                        // Appelle la recherche de chemin
                        delaunayPath = this.GetCDT(unit).FindPath(null, originNew, destination, 1.05 * radius, maxIteration);

                        if (delaunayPath != null)
                        {
                            this.SearchPathManager.IncCDTSearchSucceed();
                        }
                        else
                        {
                            this.SearchPathManager.IncCDTSearchFailed();
                        }

                        TPerf.Stop("TUnit.SearchPath C");
                    }
                    catch (Exception exception)
                    {
                        unit.World.LogException(exception, () => "TWorldClientData.SearchPath");
                    }

                    double ms = TPerf.TickGenerator.GetMillisecondsFromTick(TPerf.TickGenerator.GetCurrentTick() - before);
                    // Searches slower than 20 ms are logged at level 2 with node count, iterations
                    // and preparation time.
                    if (ms > 20)
                    {
                        if (delaunayPath == null)
                        {
                            unit.World.Log(2, () => "SearchPath = " + ms + "ms, NULL");
                        }
                        else
                        {
                            if (delaunayPath.NodeList != null)
                                unit.World.Log(2, () => "SearchPath = " + ms + "ms, " + delaunayPath.NodeList.Count + " nodes " + delaunayPath.NbIteration + " " + delaunayPath.PrepareTimeMs);
                            else
                                unit.World.Log(2, () => "SearchPath = " + ms + "ms, EMPTY " + delaunayPath.NbIteration + " " + delaunayPath.PrepareTimeMs);
                        }
                    }

                    if (delaunayPath == null)
                        return null;
                    else
                        return (delaunayPath.Curve);
                }
                // Units without long pathfinding that skipped the hex branch get no path.
                return null;
            }
            else
                return null;
        }

        /// <summary>
        /// Takes the handles returned by AddPolygonToCDT_IFP; a null handle is skipped, as is every
        /// call after Stop.
        /// </summary>
        public void RemovePolygonFromCDT(TDelaunayPolygon polygonLight, TDelaunayPolygon polygonHeavy)
        {
            if ((!this.m_IsStopped) && polygonLight != null)
				this.m_CDTLightUnit.RemovePolygon(polygonLight, this.m_Logger);

			if ((!this.m_IsStopped) && polygonHeavy != null)
                this.m_CDTHeavyUnit.RemovePolygon(polygonHeavy, this.m_Logger);
        }

        /// <summary>
        /// Each point is moved into the triangulation with SetInside, and the open or closed state
        /// is copied. A polygon that lies inside a static polygon is not inserted and its handle
        /// comes back null. A handle also stays null when stopped, not requested, or the
        /// triangulation is missing; heavy insertion also needs HasHeavyUnits.
        /// </summary>
        public void AddPolygonToCDT_IFP(TPolygon2D polygon, bool isStaticGroundOccupation, bool addOnCDTHeavyUnit, bool addOnCDTLightUnit, out TDelaunayPolygon polygonLight, out TDelaunayPolygon polygonHeavy)
        {
            polygonLight = null;
            if ((!this.m_IsStopped) && addOnCDTLightUnit)
            {
                if (this.m_CDTLightUnit != null)
                {
                    polygonLight = new TDelaunayPolygon(isStaticGroundOccupation);
                    for (int i = 0; i < polygon.Count; ++i)
                    {
                        TVector2D p = polygon.GetPoint(i);
                        TVector2D inside = this.m_CDTLightUnit.SetInside(p);
                        polygonLight.Polygon.AddPoint(inside);
                    }
                    polygonLight.Polygon.SetOpen(polygon.IsOpen);
                    if (!this.m_CDTLightUnit.IsInsideStaticPolygon(polygonLight))
                        this.m_CDTLightUnit.InsertPolygon(polygonLight, this.m_Logger);
                    else
                        polygonLight = null;
                }
            }

            polygonHeavy = null;
            if ((!this.m_IsStopped) && addOnCDTHeavyUnit)
            {
                if (this.HasHeavyUnits)
                {
                    if (this.m_CDTHeavyUnit != null)
                    {
                        polygonHeavy = new TDelaunayPolygon(isStaticGroundOccupation);
                        for (int i = 0; i < polygon.Count; ++i)
                        {
                            TVector2D p = polygon.GetPoint(i);
                            TVector2D inside = this.m_CDTHeavyUnit.SetInside(p);
                            polygonHeavy.Polygon.AddPoint(inside);
                        }
                        polygonHeavy.Polygon.SetOpen(polygon.IsOpen);
                        
                        if (!this.m_CDTHeavyUnit.IsInsideStaticPolygon(polygonHeavy))
                            this.m_CDTHeavyUnit.InsertPolygon(polygonHeavy, this.m_Logger);
                        else
                            polygonHeavy = null;
                    }
                }
            }
        }

        /// <summary>
        /// A category is rendered unless it appears in the hidden list; a null list hides nothing.
        /// </summary>
        public bool CanBeRendered(EUnitTypeSelectionCategory unitTypeSelectionCategory)
        {
            if (this.m_HiddenListOrNull == null)
                return true;
            return !this.m_HiddenListOrNull.Contains(unitTypeSelectionCategory);
        }

        /// <summary>
        /// Rebuilds the latency table from scratch. Entries whose people Id is unknown are dropped,
        /// and for a repeated Id the last entry wins.
        /// </summary>
        public void OtherPlayerLatencyList(TList<TOtherPlayerLatency> otherPlayerLatencyList)
        {
            this.DicoOtherPlayerLatency.Clear();
            if (otherPlayerLatencyList.Count > 0)
            {
                foreach (TOtherPlayerLatency otherPlayerLatency in otherPlayerLatencyList)
                {
                    TPeople people = this.m_WorldSlave.GetPeopleFromId(otherPlayerLatency.PeopleId);
                    if (people != null)
                        this.DicoOtherPlayerLatency[people] = otherPlayerLatency.Latency;
                }
            }
        }
    }
}
