/*
 * Client-side behaviour of a unit: it keeps the unit's world footprint in step with its state and
 * transform, drives its commands and display wrappers, and decides how visible it is to the local
 * player. OnStarted registers the unit's ground-collision polygons in the Delaunay structures, its
 * vision-blocking polygon in the ray tracer and its bounds in the scannable and editor grids, then
 * launches scanner and master-position commands. LaunchOnMatrixUpdated removes the stored
 * footprint and rebuilds it from the new transform, while OnStopped and OnKilled remove it.
 * Listener lists, command managers and display wrappers are created lazily and checked through
 * their fields before use. Visibility and opacity combine team, neutrality, fog of war and a
 * furtivity radius, and visibility is cached per scheduler frame.
 */
using System;

using Common.Generic;
using Common.Geom;
using Common.CommandBase;
using Common.Delaunay;
using Common.CommandIAClient;
using Common.Helper;


namespace Common.Unit
{
    /**
	This is an abstract class that represents the client side of a unit, independently of the asset associated to the unit. The
	unit can be described by several assets when displayed (3D version, 2D small version, 2D large version). But the behavior of the
	unit remains the same whatever is the asset version used for representing the unit.
	<p>
	In terms of implementation, a unit is decomposed at its base in a TUnit instance that holds the state of the unit, and a TUnitClientData
	instance that represents its behavior. The rendering is either done using a MovieClip (Flash technology for rendering), or
	using a native display object (this has no meaning in Java or C#, and correspond to the other way to render in Flash). Both
	TMovieClipData and TDisplayObjectData are inherited from this class.
		 */
    public abstract class TUnitClientData : TKillable, ISendAIRequest
    {
        /**
        This is the TUnit instance (unit state of the unit).
        */
        public readonly TUnit Unit;
        public bool RegularKill;
        public bool IsHighlighted;

        /// <summary>
        /// Kills state-scoped commands, runs the base kill, drops the ground-collision and vision
        /// footprint, then kills any display wrappers that were created. The global command manager
        /// is not killed here; OnStopped does that.
        /// </summary>
        protected override void OnKilled()
        {
            // OnLeave will be called for all unit

            if (m_CommandManagerState != null)
                m_CommandManagerState.KillCommands();

            base.OnKilled();

            // Moving units are never put in the Delaunay structures (AddGroundCollision_IFP is
            // skipped for them), so only static units have polygons to remove.
            if (!m_IsMovingUnit)
                RemoveGroundCollision_IFN();

            RemoveVisionBlockedPolygon_IFN();

            if (m_MobileUnit != null) m_MobileUnit.Kill();
            if (m_MobileUnitWithoutRotate != null) m_MobileUnitWithoutRotate.Kill();
            if (m_MobileUnitWithoutRotateAndScale != null) m_MobileUnitWithoutRotateAndScale.Kill();
        }

        #region Behavior

        /**
        This is the TCommandManager for commands that are killed when the unit leaves a state.
        */
        public TCommandManager CommandManagerState
        {
            // Created on first access. The kill paths read the field instead, so they never
            // allocate a manager just to kill it.
            get { if (m_CommandManagerState == null) m_CommandManagerState = new TCommandManager(); return m_CommandManagerState; }
        }

        /**
        This is the TCommandManager for commands that are NOT killed when the unit leaves a state.
        */
        public TCommandManager CommandManagerGlobal
        {
            // Commands here outlive state changes; only OnStopped kills them.
            get { if (m_CommandManagerGlobal == null) m_CommandManagerGlobal = new TCommandManager(); return m_CommandManagerGlobal; }
        }

        private TCommandManager m_CommandManagerState;
        private TCommandManager m_CommandManagerGlobal;

        #endregion

        #region OnMatrixUpdated

        public bool IsMovingUnit { get { return m_IsMovingUnit; } }

        /// <summary>
        /// The list is created on the first registration.
        /// </summary>
        public void AddOnMatrixUpdated(IOnMatrixUpdated onMatrixUpdated)
        {
            if (m_OnMatrixUpdatedList == null) m_OnMatrixUpdatedList = new TList<IOnMatrixUpdated>();
            m_OnMatrixUpdatedList.Add(onMatrixUpdated);
        }
        /// <summary>
        /// Must only be called after AddOnMatrixUpdated has created the list, because the field is
        /// used without a null check.
        /// </summary>
        public void RemoveOnMatrixUpdated(IOnMatrixUpdated onMatrixUpdated)
        {
            m_OnMatrixUpdatedList.Remove(onMatrixUpdated);
        }
        /// <summary>
        /// Called after the unit's transform changes. It updates the display wrappers, removes the
        /// footprint stored from the previous transform, notifies listeners, and then rebuilds
        /// collision, grid and vision data from the current position, orientation and scale.
        /// </summary>
        internal void LaunchOnMatrixUpdated()
        {
            if (m_MobileUnit != null)
                m_MobileUnit.OnMatrixUpdated(this.Unit.Position2D, this.Unit.Orientation2D, this.Unit.Scale, this.Unit.HorizontalSymetry, this.Unit.VerticalSymetry, DefaultSize);
            // The orientation (1,0) gives a zero rotation, so this wrapper follows position, scale
            // and mirroring but not rotation. The next wrapper also fixes scale at 1 and size at
            // (1,1).
            if (m_MobileUnitWithoutRotate != null)
                m_MobileUnitWithoutRotate.OnMatrixUpdated(this.Unit.Position2D, new TVector2D(1.0, 0.0), this.Unit.Scale, this.Unit.HorizontalSymetry, this.Unit.VerticalSymetry, DefaultSize);
            if (m_MobileUnitWithoutRotateAndScale != null)
                m_MobileUnitWithoutRotateAndScale.OnMatrixUpdated(this.Unit.Position2D, new TVector2D(1.0, 0.0), 1.0, this.Unit.HorizontalSymetry, this.Unit.VerticalSymetry, new TVector2D(1.0, 1.0));

            // Removal uses the stored Delaunay handles, so it takes out exactly what the last add
            // inserted, whatever the new transform is.
            if (!m_IsMovingUnit)
                RemoveGroundCollision_IFN();
            RemoveVisionBlockedPolygon_IFN();

            if (m_OnMatrixUpdatedList != null)
            {
                foreach (IOnMatrixUpdated onMatrixUpdated in m_OnMatrixUpdatedList)
                    onMatrixUpdated.OnMatrixUpdated(this.Unit.Position2D, this.Unit.Orientation2D, this.Unit.Scale, this.Unit.HorizontalSymetry, this.Unit.VerticalSymetry);
            }

            // Static units re-enter the Delaunay structures with both heavy and light flags, while
            // moving units are reported to the moving-unit manager instead.
            if (!m_IsMovingUnit)
                AddGroundCollision_IFP(true, true);
            else
                this.Unit.World.WorldClientData.MovingUnitManager.OnMatrixUpdated(this.Unit);

            m_ScannablePosition = this.Unit.Position2D;
            // The scan radius is the type radius scaled, e.g. a radius of 2 at scale 1.5 gives a
            // box of radius 3 around the position.
            m_ScannableRadius = this.Unit.UnitType.RetrieveRadius() * this.Unit.Scale;

            // Before start the unit is not in either grid, since OnStarted is what inserts it, so
            // only started units are moved.
            if (this.Unit.Started && m_IsScannableUnit)
                this.Unit.World.WorldClientData.ScannableUnitGrid.Move(this.Unit, new TBoundingBox2D(m_ScannablePosition, m_ScannableRadius));
            if (this.Unit.Started && this.Unit.World.IsEditMode)
                this.Unit.World.WorldClientData.AllUnitGridForEditor.Move(this.Unit, new TBoundingBox2D(m_ScannablePosition, m_ScannableRadius));
            AddVisionBlockedPolygon_IFP();
        }

        private TList<IOnMatrixUpdated> m_OnMatrixUpdatedList;

        #endregion

        #region OnStateChanged

        public void AddOnStateChanged(IOnStateChanged onStateChanged)
        {
            if (m_OnStateChangedList == null) m_OnStateChangedList = new TList<IOnStateChanged>();
            m_OnStateChangedList.Add(onStateChanged);
        }
        public void RemoveOnStateChanged(IOnStateChanged onStateChanged)
        {
            m_OnStateChangedList.Remove(onStateChanged);
        }
        /// <summary>
        /// The add order mirrors the removal in OnStopped: collision, grids, vision, then commands,
        /// then listeners, so listeners see a fully registered unit.
        /// </summary>
        internal void OnStarted()
        {
            if (!m_IsMovingUnit)
                AddGroundCollision_IFP(true, true);

            m_ScannablePosition = this.Unit.Position2D;
            m_ScannableRadius = this.Unit.UnitType.RetrieveRadius() * this.Unit.Scale;

            if (m_IsScannableUnit)
                this.Unit.World.WorldClientData.ScannableUnitGrid.Add(this.Unit, new TBoundingBox2D(m_ScannablePosition, m_ScannableRadius));
            if (this.Unit.World.IsEditMode)
                this.Unit.World.WorldClientData.AllUnitGridForEditor.Add(this.Unit, new TBoundingBox2D(m_ScannablePosition, m_ScannableRadius));

            AddVisionBlockedPolygon_IFP();

            // The scanner's runtime command is kept so ForceScanNow_IFP can wake it.
            if (m_IsScanningUnit)
                LaunchScanner();

            if (m_IsMovingUnit)
                LaunchAdjustToMasterPositon();

            if (m_OnStateChangedList != null)
            {
                // Indexed loop that re-reads Count on each pass.
                for (int i = 0; i < m_OnStateChangedList.Count; i++)
                {
                    IOnStateChanged onStateChanged = m_OnStateChangedList[i];
                    onStateChanged.OnStarted();
                }
            }
        }

        /// <summary>
        /// Uses the global manager so the adjustment keeps running across state changes until
        /// OnStopped kills it.
        /// </summary>
        private void LaunchAdjustToMasterPositon()
        {
            if (m_CommandManagerGlobal == null)
                m_CommandManagerGlobal = new TCommandManager();
            m_CommandManagerGlobal.LaunchCommand(new TCommandAdjustPositionToMasterPosition(), this.Unit);
        }

        private void LaunchScanner()
        {
            if (m_CommandManagerGlobal == null)
                m_CommandManagerGlobal = new TCommandManager();
            m_RuntimeCmdScanner = m_CommandManagerGlobal.LaunchCommand(new TCommandScanner(), this.Unit);
        }

        /// <summary>
        /// Does nothing if no scanner was launched or if it has already been killed.
        /// </summary>
        public void ForceScanNow_IFP()
        {
            if (m_RuntimeCmdScanner != null && !m_RuntimeCmdScanner.Killed)
                m_RuntimeCmdScanner.WakeUp();
        }

        /// <summary>
        /// Undoes OnStarted: kills global commands, leaves the grids, drops collision and vision
        /// polygons, then notifies listeners.
        /// </summary>
        internal void OnStopped()
        {
            // OnLeave will be called for all unit
            if (m_CommandManagerGlobal != null)
                m_CommandManagerGlobal.KillCommands();

            if (m_IsScannableUnit)
                this.Unit.World.WorldClientData.ScannableUnitGrid.Remove(this.Unit);

            if (!m_IsMovingUnit)
                RemoveGroundCollision_IFN();

            if (this.Unit.World.IsEditMode)
                this.Unit.World.WorldClientData.AllUnitGridForEditor.Remove(this.Unit);

            RemoveVisionBlockedPolygon_IFN();

            if (m_OnStateChangedList != null)
            {
                for (int i = 0; i < m_OnStateChangedList.Count; i++)
                {
                    IOnStateChanged onStateChanged = m_OnStateChangedList[i];
                    onStateChanged.OnStopped();
                }
            }
        }
        private TList<IOnStateChanged> m_OnStateChangedList;

        #endregion

        /// <summary>
        /// Computes the world-space ground-collision polygon without touching the Delaunay
        /// structures. It returns null for moving units or when the unit type supplies no local
        /// polygon. The mirror matrix is composed with local-to-world and applied to the local
        /// polygon.
        /// </summary>
        public TPolygon2D CalculateComplexGroundCollisionPolygonOrNull()
        {
            if (m_IsMovingUnit)
                return null;

            bool mainLayerOnly;
            bool canBeOverlapped;
            TPolygon2D groundCollisionLocal = this.Unit.UnitType.RetrieveGroundCollision(this.Unit, out mainLayerOnly, out canBeOverlapped);
            if (groundCollisionLocal != null)
            {
                TMatrix2D localToWorld = TMatrix2D.CreateLocalToWorld(this.Unit.Position2D, this.Unit.Orientation2D, this.Unit.Scale);
                TMatrix2D symetry = TMatrix2D.CreateSymetry(this.Unit.HorizontalSymetry, this.Unit.VerticalSymetry);
                TPolygon2D groundCollision = localToWorld.Multiply(symetry).Multiply(groundCollisionLocal);
                return groundCollision;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Only adds for a started unit outside edit mode. The light structure gets the polygon
        /// only if the caller asks for it and the type reports mainLayerOnly. The returned handles
        /// overwrite the stored ones, which RemoveGroundCollision_IFN later uses.
        /// </summary>
        internal void AddGroundCollision_IFP(bool addOnCDTHeavyUnit, bool addOnCDTLightUnit)
        {
            if (this.Unit.Started && !this.Unit.World.IsEditMode)
            {
                bool mainLayerOnly;
                bool canBeOverlapped;
                TPolygon2D groundCollisionLocal = this.Unit.UnitType.RetrieveGroundCollision(this.Unit, out mainLayerOnly, out canBeOverlapped);
                if (groundCollisionLocal != null)
                {
                    TMatrix2D localToWorld = TMatrix2D.CreateLocalToWorld(this.Unit.Position2D, this.Unit.Orientation2D, this.Unit.Scale);
                    TMatrix2D symetry = TMatrix2D.CreateSymetry(this.Unit.HorizontalSymetry, this.Unit.VerticalSymetry);
                    TPolygon2D groundCollision = localToWorld.Multiply(symetry).Multiply(groundCollisionLocal);
                    this.Unit.World.WorldClientData.AddPolygonToCDT_IFP(groundCollision, canBeOverlapped, addOnCDTHeavyUnit, addOnCDTLightUnit && mainLayerOnly, out m_DelaunayPolygonLight, out m_DelaunayPolygonHeavy);
                }
            }
        }

        /// <summary>
        /// Passes the stored handles, which may be null if nothing was added, and then clears them
        /// so a second call passes nulls.
        /// </summary>
        internal void RemoveGroundCollision_IFN()
        {
            this.Unit.World.WorldClientData.RemovePolygonFromCDT(m_DelaunayPolygonLight, m_DelaunayPolygonHeavy);
            m_DelaunayPolygonLight = null;
            m_DelaunayPolygonHeavy = null;
        }

        /// <summary>
        /// Float-precision counterpart of the ground-collision transform. The world polygon is kept
        /// so removal needs no recomputation.
        /// </summary>
        internal void AddVisionBlockedPolygon_IFP()
        {
            if (this.Unit.Started)
            {
                bool onlyVerticalVisionBlocked;
                TPolygon2D_F visionBlocked = this.Unit.UnitType.RetrieveVisionBlockedPolygon(this.Unit, out onlyVerticalVisionBlocked);
                if (visionBlocked != null)
                {
                    TMatrix2D_F localToWorld = TMatrix2D_F.CreateLocalToWorld((TVector2D_F)this.Unit.Position2D, (TVector2D_F)this.Unit.Orientation2D, (float)this.Unit.Scale);
                    TMatrix2D_F symetry = TMatrix2D_F.CreateSymetry(this.Unit.HorizontalSymetry, this.Unit.VerticalSymetry);
                    m_RayTracerPolygon = localToWorld.Multiply(symetry).Multiply(visionBlocked);
                    this.Unit.World.WorldClientData.RayTracer.AddPolygon(this.Unit, m_RayTracerPolygon, onlyVerticalVisionBlocked);
                }
            }
        }

        /// <summary>
        /// The null guard makes repeated removals harmless.
        /// </summary>
        internal void RemoveVisionBlockedPolygon_IFN()
        {
            if (m_RayTracerPolygon != null)
            {
                this.Unit.World.WorldClientData.RayTracer.RemovePolygon(m_RayTracerPolygon);
                m_RayTracerPolygon = null;
            }
        }

        private TPolygon2D_F m_RayTracerPolygon;

        /// <summary>
        /// State-scoped commands are killed before listeners hear of the state exit.
        /// </summary>
        internal void OnLeave(TState state)
        {
            if (m_CommandManagerState != null)
                m_CommandManagerState.KillCommands();
            if (m_OnStateChangedList != null)
            {
                for (int i = 0; i < m_OnStateChangedList.Count; i++)
                {
                    IOnStateChanged onStateChanged = m_OnStateChangedList[i];
                    onStateChanged.OnLeave(state);
                }
            }
        }
        internal void OnEnter(TState state)
        {
            if (m_OnStateChangedList != null)
            {
                for (int i = 0; i < m_OnStateChangedList.Count; i++)
                {
                    IOnStateChanged onStateChanged = m_OnStateChangedList[i];
                    onStateChanged.OnEnter(state);
                }
            }
        }

        #region Path finding information

        /// <summary>
        /// Lazily created. IsUnitSeenByPeople reads the field directly so a query does not allocate
        /// the list.
        /// </summary>
        private TKillableList<TUnit> m_EnemyUnitWhoSeeMeListOrNull;
        public TKillableList<TUnit> EnemyUnitWhoSeeMeList
        {
            get { if (m_EnemyUnitWhoSeeMeListOrNull == null) m_EnemyUnitWhoSeeMeListOrNull = new TKillableList<TUnit>(); return m_EnemyUnitWhoSeeMeListOrNull; }
        }

        #endregion

        #region Debug

        private TKillableList<TKillableBox<string>> m_DebugListOrNull;
        public TKillableList<TKillableBox<string>> DebugList
        {
            get { if (m_DebugListOrNull == null) m_DebugListOrNull = new TKillableList<TKillableBox<string>>(); return m_DebugListOrNull; }
        }
        #endregion

        private TDictionary<TSuper, TSuper> m_DicoFreeObjectsOrNull;
        public TDictionary<TSuper, TSuper> DicoFreeObjects
        {
            get { if (m_DicoFreeObjectsOrNull == null) m_DicoFreeObjectsOrNull = new TDictionary<TSuper, TSuper>(); return m_DicoFreeObjectsOrNull; }
        }


        #region Graphics

        /// <summary>
        /// Size passed to the full and rotation-free display wrappers. The rotation-and-scale-free
        /// wrapper uses (1,1) instead.
        /// </summary>
        protected abstract TVector2D DefaultSize { get; }

        /// <summary>
        /// Created on first request with the current transform, so it is correct before the next
        /// LaunchOnMatrixUpdated. Later calls return the same instance and ignore viewAsSuper.
        /// </summary>
        public TMobileUnit MobileUnit(TSuper viewAsSuper)
        {
            if (m_MobileUnit == null)
            {
                m_MobileUnit = new TMobileUnit(this.Unit, ZIndex, viewAsSuper);
                m_MobileUnit.OnMatrixUpdated
                    (this.Unit.Position2D, this.Unit.Orientation2D, this.Unit.Scale,
                    this.Unit.HorizontalSymetry, this.Unit.VerticalSymetry, DefaultSize
                    );
            }
            return m_MobileUnit;
        }
        public TMobileUnit MobileUnitWithoutRotate(TSuper viewAsSuper)
        {
            if (m_MobileUnitWithoutRotate == null)
            {
                m_MobileUnitWithoutRotate = new TMobileUnit(this.Unit, ZIndex, viewAsSuper);
                m_MobileUnitWithoutRotate.OnMatrixUpdated
                    (this.Unit.Position2D, new TVector2D(1.0, 0.0), this.Unit.Scale,
                    this.Unit.HorizontalSymetry, this.Unit.VerticalSymetry, DefaultSize
                    );
            }
            return m_MobileUnitWithoutRotate;
        }
        public TMobileUnit MobileUnitWithoutRotateAndScale(TSuper viewAsSuper)
        {
            if (m_MobileUnitWithoutRotateAndScale == null)
            {
                m_MobileUnitWithoutRotateAndScale = new TMobileUnit(this.Unit, ZIndex, viewAsSuper);
                m_MobileUnitWithoutRotateAndScale.OnMatrixUpdated
                    (this.Unit.Position2D, new TVector2D(1.0, 0.0), 1.0,
                    this.Unit.HorizontalSymetry, this.Unit.VerticalSymetry, new TVector2D(1.0, 1.0)
                    );
            }
            return m_MobileUnitWithoutRotateAndScale;
        }

        protected abstract int ZIndex { get; }
        TMobileUnit m_MobileUnit;
        TMobileUnit m_MobileUnitWithoutRotate;
        TMobileUnit m_MobileUnitWithoutRotateAndScale;

        /// <summary>
        /// Base opacity is 0.7 for hidden units and 1.0 otherwise. Own-team furtive units return a
        /// fixed 0.9. A furtive unit from another team, under fog, fades linearly from half its
        /// furtivity radius to the full radius, measured to the nearest player-team unit in
        /// EnemyUnitWhoSeeMeList.
        /// </summary>
        public double Opacity
        {
            get
            {
                double opacity;
                if (this.Unit.IsHidden)
                    opacity = 0.7;
                else
                    opacity = 1.0;

                if (this.Unit.People.IsTeamWith(this.Unit.World.WorldClientData.People))
                {
                    // A furtivity value strictly between 0 and 100 marks the unit as furtive.
                    // Other values, including the big-number default, skip fading.
                    if (this.Unit.UnitType.RetrieveFurtivityRadiusOrBigNumber(this.Unit) > 0.0 && this.Unit.UnitType.RetrieveFurtivityRadiusOrBigNumber(this.Unit) < 100.0)
                        return 0.9;
                }

                // Skips fading for neutral units whose type is always visible when neutral.
                if (!this.Unit.People.IsNeutral() || !this.Unit.UnitType.IsAlwaysVisibleIfNeutral)
                {
                    if (!this.Unit.People.IsTeamWith(this.Unit.World.WorldClientData.People) && !this.Unit.UnitType.IsAlwaysVisibleIfNotNeutral)
                    {
                        if (this.Unit.World.WorldClientData.IsPositionVisible != null)
                        {
                            if (!this.Unit.World.WorldClientData.IsPositionVisible.IsAllVisibleForPlayer)
                            {
                                if (this.Unit.UnitType.RetrieveFurtivityRadiusOrBigNumber(this.Unit) > 0.0 && this.Unit.UnitType.RetrieveFurtivityRadiusOrBigNumber(this.Unit) < 100.0)
                                {
                                    double furtivityRadius = this.Unit.UnitType.RetrieveFurtivityRadiusOrBigNumber(this.Unit);
                                    TUnit nearestUnit = null;
                                    // If no player-team unit is found, the distance stays at this
                                    // large value and the fade formula below clamps to 0.
                                    double nearestUnitDistance = 10000000.0;
                                    for (int i = 0; i < EnemyUnitWhoSeeMeList.Count; i++)
                                    {
                                        TUnit enemyUnit = EnemyUnitWhoSeeMeList[i];
                                        if (enemyUnit.People.IsTeamWith(this.Unit.World.WorldClientData.People))
                                        {
                                            double dist = THelperGeom.Distance2D(enemyUnit.Position2D, this.Unit.Position2D);
                                            if (nearestUnit == null || nearestUnitDistance > dist)
                                            {
                                                nearestUnit = enemyUnit;
                                                nearestUnitDistance = dist;
                                            }
                                        }
                                    }
                                    if (nearestUnitDistance > 0.5 * furtivityRadius)
                                    {
                                        // Example: radius 40, nearest distance 30 and opacity 1
                                        // give 1 - (30-20)/20 = 0.5. Any distance of 40 or more
                                        // clamps to 0, and any distance of 20 or less keeps the
                                        // base opacity.
                                        return Math.Min(1.0, Math.Max(opacity * (1.0 - (nearestUnitDistance - 0.5 * furtivityRadius) / (0.5 * furtivityRadius)), 0.0));

                                    }
                                }
                            }
                        }
                    }
                }
                return opacity;
            }
        }

        /// <summary>
        /// Per-frame cache for IsVisibleForPlayer.
        /// </summary>
        int m_LastFrameIsVisibleForPlayer;
        bool m_LastIsVisibleForPlayer;
        /// <summary>
        /// Computed at most once per scheduler frame. Later calls in the same frame return the
        /// cached result even if onlyInMapView differs. When the selection category cannot be
        /// rendered, the frame stamp is not updated, so the answer false is recomputed on each
        /// call.
        /// </summary>
        public bool IsVisibleForPlayer(bool onlyInMapView)
        {
            int currentFrame = this.Unit.World.Scheduler.Frame;
            if (currentFrame != m_LastFrameIsVisibleForPlayer)
            {
                if (this.Unit.World.WorldClientData.CanBeRendered(this.Unit.UnitType.SelectionCategory()))
                {
                    m_LastFrameIsVisibleForPlayer = currentFrame;
                    this.Unit.World.GetPeopleFromId(this.Unit.World.WorldClientData.PeopleId);
                    // && binds tighter than ||: the unit is visible if it is neutral and always
                    // visible when neutral, or if it is on the player's team.
                    if (this.Unit.People.IsNeutral() && this.Unit.UnitType.IsAlwaysVisibleIfNeutral || this.Unit.People.IsTeamWith(this.Unit.World.WorldClientData.People))
                    {
                        m_LastIsVisibleForPlayer = true;
                    }
                    else
                    {
                        if (this.Unit.UnitType.IsAlwaysVisibleIfNotNeutral)
                        {
                            m_LastIsVisibleForPlayer = true;
                        }
                        else
                        {
                            if (this.Unit.World.WorldClientData.IsPositionVisible != null)
                            {
                                if (this.Unit.World.WorldClientData.IsPositionVisible.IsAllVisibleForPlayer)
                                {
                                    m_LastIsVisibleForPlayer = true;
                                }
                                else
                                {
                                    // Furtive units need both fog visibility of their bounding box
                                    // and the scanner's AmISeenByEnemy flag. Without a scanner
                                    // they stay hidden.
                                    if (this.Unit.UnitType.RetrieveFurtivityRadiusOrBigNumber(this.Unit) > 0.0 && this.Unit.UnitType.RetrieveFurtivityRadiusOrBigNumber(this.Unit) < 100.0)
                                    {
                                        if (this.Unit.Scanner != null)
                                        {
                                            TBoundingBox2D boundingBox = this.Unit.BoundingBox();
                                            m_LastIsVisibleForPlayer = this.Unit.World.WorldClientData.IsPositionVisible.IsPositionVisible(boundingBox)
                                                && this.Unit.Scanner.AmISeenByEnemy
                                                ;
                                        }
                                        else
                                        {
                                            m_LastIsVisibleForPlayer = false;
                                        }
                                    }
                                    else
                                    {
                                        TBoundingBox2D boundingBox = this.Unit.BoundingBox();
                                        m_LastIsVisibleForPlayer = this.Unit.World.WorldClientData.IsPositionVisible.IsPositionVisible(boundingBox);
                                    }
                                }
                            }
                            else
                            {
                                // With no visibility provider, every unit counts as visible.
                                m_LastIsVisibleForPlayer = true;
                            }
                        }
                    }
                    if (m_LastIsVisibleForPlayer)
                    {
                        // The map-view option can only narrow a visible result to units whose
                        // bounding box is on screen.
                        if (onlyInMapView)
                            m_LastIsVisibleForPlayer = this.Unit.World.WorldClientData.IsInScreen.IsInScreen(this.Unit.BoundingBox());
                    }
                }
                else
                {
                    m_LastIsVisibleForPlayer = false;
                }
            }
            return m_LastIsVisibleForPlayer;
        }
        #endregion

        /// <summary>
        /// Returns true as soon as any unit in the seen-by list is on a team with people, and false
        /// when the list was never created.
        /// </summary>
        public bool IsUnitSeenByPeople(TPeople people)
        {
            if (m_EnemyUnitWhoSeeMeListOrNull != null)
            {
                for (int i = 0; i < m_EnemyUnitWhoSeeMeListOrNull.Count; i++)
                {
                    TUnit enemyUnit = m_EnemyUnitWhoSeeMeListOrNull[i];
                    if (people.IsTeamWith(enemyUnit.People))
                        return true;
                }
            }
            return false;

        }

        /// <summary>
        /// Bounds last used for the scannable and editor grids, refreshed in OnStarted and
        /// LaunchOnMatrixUpdated.
        /// </summary>
        TVector2D m_ScannablePosition;
        double m_ScannableRadius;

        /// <summary>
        /// These flags are set once in the constructor and select between the collision path for
        /// static units and the moving-unit path, and whether the scanner runs and the grid is
        /// used.
        /// </summary>
        bool m_IsMovingUnit;
        bool m_IsScanningUnit;
        bool m_IsScannableUnit;

        private ISendAIRequest m_SendAIRequest;
        private TRuntimeCmd m_RuntimeCmdScanner;

        public bool ActivatedForDebug;

        public double DateLastScan;
        public double DateLastThink;

        /// <summary>
        /// Stores the unit and the flags. Registration in world structures waits for OnStarted, and
        /// the Delaunay handles and vision polygon start at null.
        /// </summary>
        public TUnitClientData
            (TUnit unit, ISendAIRequest sendAIRequest,
             bool isMovingUnit, bool isScanningUnit, bool isScannableUnit
            )
        {
            this.Unit = unit;
            m_DelaunayPolygonHeavy = null;
            m_DelaunayPolygonLight = null;
            m_SendAIRequest = sendAIRequest;
            m_IsMovingUnit = isMovingUnit;
            m_IsScanningUnit = isScanningUnit;
            m_IsScannableUnit = isScannableUnit;
            m_RayTracerPolygon = null;
        }

        /// <summary>
        /// Handles returned by AddPolygonToCDT_IFP, needed to remove the same polygons later.
        /// </summary>
        private TDelaunayPolygon m_DelaunayPolygonHeavy;
        private TDelaunayPolygon m_DelaunayPolygonLight;

        // Used for pathfinding
        public TVector2D MasterPosition { get { return m_MasterPosition; } set { m_MasterPosition = value; } }
        TVector2D m_MasterPosition;

        public bool IsScanningUnit { get { return m_IsScanningUnit; } }

        /// <summary>
        /// Both request methods forward to the sender given to the constructor.
        /// </summary>
        public void SendAIRequest(TCommandAtomic commandAtomic)
        {
            m_SendAIRequest.SendAIRequest(commandAtomic);
        }
        public void SendCommandServer(Common.Server.TCommandServer commandServer)
        {
            m_SendAIRequest.SendCommandServer(commandServer);
        }

        public abstract TRuntimeCmd PlayFXOnUnit_IFP(int idFXVer);
        public abstract TRuntimeCmd PlayFXOnUnit_IFP(TCommand command);

        /// <summary>
        /// Empty hook that subclasses may override.
        /// </summary>
        public virtual void SetFreeValue(TSuper freeValue) { }

        public virtual void OnNewOrder(TOrder order) { }
    }
}
