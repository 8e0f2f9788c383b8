/*
 * Defines a building that takes the people of the units standing around it and builds units from a
 * queued list. Init registers the per-unit properties and three states. TBrainNexus chooses
 * between these states, and the state callbacks keep build progress in the properties through
 * THelperBuild. In each state a change of wanted people resets ownership and the build data when
 * the state is left. The build state waits out the build time of the first queued type, then
 * spawns that unit and sends it towards the rally point. Setting the rally point is the only skill
 * offered.
 */
namespace UnitTemplate.UnitType
{
    using global::Common;
    using global::Common.ODX;
    using global::Common.Avatar;
    using global::Common.Unit;
    using global::Common.Geom;
    using global::Common.World;
    using global::Common.Generic;
    using Message.Interface;
    using global::Common.CommandBase;
    using global::Common.CommandIA;
    using global::Common.Helper;
    using UnitTemplate.Common;
    using global::Common.CommandProtocol;
    using Message.Ressource;
    using UnitTemplate.Skill;
    using UnitTemplate.Helper;

    public class TUnitTemplateNexus : TGenericUnitTypeFromTemplate<TUnitTemplateDataNexus>
    {
        //State
        private TStateType m_StateDoNothing;
        /// <summary>
        /// Each state stays null until Init creates it, so TBrainNexus must not read these getters
        /// earlier.
        /// </summary>
        private TStateType m_StateEmpty;
        private TStateType m_StateBuild;

        public TStateType StateDoNothing { get { return m_StateDoNothing; } }
        public TStateType StateEmpty { get { return m_StateEmpty; } }
        public TStateType StateBuild { get { return m_StateBuild; } }

        /// <summary>
        /// Each getter fetches the property type registered in Init at a fixed Indice.Property
        /// slot.
        /// </summary>
        public TPropertyTypeObject PropertyTypeBuildDescriptor { get { return GetPropertyObject((int)Indice.Property.BuildDescriptor); } }
        public TPropertyTypeIntList PropertyTypeBuildList { get { return GetPropertyIntList((int)Indice.Property.BuildList); } }
        public TPropertyTypeInt PropertyTypeBuildDone { get { return GetPropertyInt((int)Indice.Property.BuildDone); } }
        public TPropertyTypeDouble PropertyTypeBuildStartDate { get { return GetPropertyDouble((int)Indice.Property.BuildStartDate); } }
        public TPropertyTypeInt PropertyTypeCurrentBuild { get { return GetPropertyInt((int)Indice.Property.CurrentBuild); } }
        public TPropertyTypeVector2D PropertyTypeRallyPoint { get { return GetPropertyVector2D((int)Indice.Property.RallyPoint); } }

        public TUnitTemplateNexus()
            : base()
        {
        }

        public TUnitTemplateNexus(TUnitTemplateDataNexus data, TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
            : base(data, dicoFXToTimeInterval)
        {
        }

        /// <summary>
        /// Must run before the brain or any state callback is used, because the states and their
        /// delegates are only created here.
        /// </summary>
        public override void Init(IRessourceLoader ressourceLoader)
        {
            base.Init(ressourceLoader);

            // Makes the nexus selectable and always visible on the map and minimap, whoever owns
            // it, and tells the AI not to shoot at it.
            this.IsSelectionable = true;
            this.ShouldAIShootAtIt = false;
            this.IsAlwaysVisibleIfNeutral = true;
            this.IsAlwaysVisibleIfNotNeutral = true;
            this.IsOnMinimap = true;

            TODX odx = TODX.GetSingleton();

            //Property
            AddOrReUsePropertyObject(odx, "/CommonProperty/BuildDescriptor", true, "BuildDescriptor", typeof(TBuildDescriptor));
            AddOrReUsePropertyIntList(odx, "/CommonProperty/BuildList", false, "BuildList", true);
            AddOrReUsePropertyInt(odx, "/CommonProperty/BuildDone", false, "BuildDone");
            AddOrReUsePropertyDouble(odx, "/CommonProperty/BuildStartDate", false, "BuildStartDate");
            AddOrReUsePropertyInt(odx, "/CommonProperty/CurrentBuild", false, "CurrentBuild");
            AddOrReUsePropertyVector2D(odx, "/CommonProperty/RallyPoint", false, "RallyPoint");

            //State
            m_StateDoNothing = AddState(odx, "DoNothing", "W", UnitTemplateData.RootDatabaseName + "/DoNothing", false);
            // Waits on two things at once: a change of the build-list property, or, outside edit
            // mode, wanted people that differ from the current owner.
            m_StateDoNothing.CreateWaitingCommandOnMasterOrSlaveOnly = delegate(TUnit u, double t)
            {
                return new TCommandConcurrent
                  (
                     new TCommandWaitPropertyChange(this.PropertyTypeBuildList),
                     new TCommandWaitCondition
                     (
                        delegate(TUnit unit)
                        {
                            return !unit.World.IsEditMode && unit.People != this.GetWantedPeople(unit);
                        }
                     )
                  );
            };
            // When the owner changes on leaving, the unit is reset: the free value marks no
            // people, the current build becomes -1, the rally point returns to the nexus position,
            // and the build list is cleared with its version raised by one.
            m_StateDoNothing.OnExitOnMasterOrSlaveOnly = delegate(TUnit unit)
            {
                TPeople wantedPeople = this.GetWantedPeople(unit);
                if (unit.People != wantedPeople)
                {
                    unit.People = wantedPeople;
                    unit.UnitType.SetFreeValue(unit, new TFreeValueNexus((int)Indice.State.NoPeople));
                    THelperBuild.SetCurrentBuild(unit, -1);
                    THelperBuild.SetRallyPoint(unit, unit.Position2D);
                    THelperBuild.SetBuildList(unit, null, THelperBuild.GetBuildListVersion(unit) + 1);
                }
            };

            // The empty state uses the same wait and the same exit reset as do-nothing; only its
            // name, code and database path differ.
            m_StateEmpty = AddState(odx, "Empty", "E", UnitTemplateData.RootDatabaseName + "/Empty", false);
            m_StateEmpty.CreateWaitingCommandOnMasterOrSlaveOnly = delegate(TUnit u, double t)
            {
                return new TCommandConcurrent
                  (
                     new TCommandWaitPropertyChange(this.PropertyTypeBuildList),
                     new TCommandWaitCondition
                     (
                        delegate(TUnit unit)
                        {
                            return !unit.World.IsEditMode && unit.People != this.GetWantedPeople(unit);
                        }
                     )
                  );
            };
            m_StateEmpty.OnExitOnMasterOrSlaveOnly = delegate(TUnit unit)
            {
                TPeople wantedPeople = this.GetWantedPeople(unit);
                if (unit.People != wantedPeople)
                {
                    unit.People = wantedPeople;
                    unit.UnitType.SetFreeValue(unit, new TFreeValueNexus((int)Indice.State.NoPeople));
                    THelperBuild.SetCurrentBuild(unit, -1);
                    THelperBuild.SetRallyPoint(unit, unit.Position2D);
                    THelperBuild.SetBuildList(unit, null, THelperBuild.GetBuildListVersion(unit) + 1);
                }
            };

            // Unlike the other two states, build also has an enter callback, which starts the
            // build timer.
            m_StateBuild = AddState(odx, "Build", "B", UnitTemplateData.RootDatabaseName + "/Build", false);
            m_StateBuild.OnEnterOnMasterOrSlaveOnly = Build_OnEnterOnMasterOrSlaveOnly;
            m_StateBuild.CreateWaitingCommandOnMasterOrSlaveOnly = Build_CreateWaitingCommandFunction;
            m_StateBuild.OnExitOnMasterOrSlaveOnly = Build_OnExitOnMasterOrSlaveOnly;
        }

        /// <summary>
        /// Init properties.
        /// </summary>
        /// <param name="unit">The unit</param>
        private void Build_OnEnterOnMasterOrSlaveOnly(TUnit unit)
        {
            // A current build of -1 means no build is running. On entry the head of the list then
            // becomes the current build and its start date is stamped. A build that is still
            // running keeps its earlier start date. The brain picks this state only when the list
            // is non-empty.
            TBuildDescriptor descriptor = THelperBuild.GetBuildDescriptor(unit);
            descriptor.RetrieveBuildableUnits(unit.World.Scheduler.GameTimeInSeconds);
            if (THelperBuild.GetCurrentBuild(unit) == -1)
            {
                int buildListVersion;
                TList<int> buildList = THelperBuild.GetBuildList(unit, out buildListVersion);
                THelperBuild.SetCurrentBuild(unit, buildList[0]);
                THelperBuild.SetBuildStartDate(unit, unit.World.Scheduler.GameTimeInSeconds);
            }
        }

        /// <summary>
        /// Launch commands which create other units
        /// </summary>
        /// <param name="unit">The unit</param>
        private void Build_OnExitOnMasterOrSlaveOnly(TUnit unit)
        {
            // The owner check comes first and repeats the reset of the other states, so a captured
            // nexus never completes the previous owner's build.
            TPeople wantedPeople = this.GetWantedPeople(unit);
            if (unit.People != wantedPeople)
            {
                unit.People = wantedPeople;
                unit.UnitType.SetFreeValue(unit, new TFreeValueNexus((int)Indice.State.NoPeople));
                THelperBuild.SetCurrentBuild(unit, -1);
                THelperBuild.SetRallyPoint(unit, unit.Position2D);
                THelperBuild.SetBuildList(unit, null, THelperBuild.GetBuildListVersion(unit) + 1);
            }
            else if (IsCurrentBuildOk(unit))
            {
                TBuildDescriptor descriptor = THelperBuild.GetBuildDescriptor(unit);
                TList<TUnitTypeTime> list = descriptor.RetrieveBuildableUnits(unit.World.Scheduler.GameTimeInSeconds);
                int buildListVersion;
                TList<int> buildList = THelperBuild.GetBuildList(unit, out buildListVersion);
                int newUnitTypeId = buildList[0];
                TUnitTypeTime unitTypeTime = null;
                // Finds the build time of the head type among the units buildable at the current
                // game time.
                foreach (TUnitTypeTime unitTypeTimeTmp in list)
                {
                    if (unitTypeTimeTmp.UnitType == newUnitTypeId)
                    {
                        unitTypeTime = unitTypeTimeTmp;
                        break;
                    }
                }
                // For example, with a start date of 100, a build time of 30 and a game time of
                // 130, 130 <= 130 so the unit is done. At 129.5 the start date moves to 101
                // instead, which puts off completion by one second.
                if (THelperBuild.GetBuildStartDate(unit) + unitTypeTime.BuildTime <= unit.World.Scheduler.GameTimeInSeconds)
                {
                    // In single player there is no cap. In multiplayer the owner must have fewer
                    // than TWorld.NB_LIMIT_ACTIVE_UNITS_PAR_PLAYER active units, and at the limit
                    // the start date slides forward one second.
                    if ((!unit.World.IsMultiPlayer) || TWorld.NB_LIMIT_ACTIVE_UNITS_PAR_PLAYER > unit.People.RetrieveNbActiveUnits())
                    {
                        // A new list without the head is built and stored through SetBuildList,
                        // and its version is raised so that waits on the list property see the
                        // change.
                        TList<int> newBuildList = new TList<int>();
                        newBuildList.AddRange(buildList);
                        newBuildList.RemoveAt(0);
                        THelperBuild.SetCurrentBuild(unit, -1);
                        THelperBuild.SetNbBuildDone(unit, THelperBuild.GetNbBuildDone(unit) + 1);
                        // Reaching capacity drops the whole remaining queue. For example, with a
                        // capacity of 3, the third unit done clears the list even if more types
                        // were queued.
                        if (THelperBuild.GetNbBuildDone(unit) >= descriptor.RetrieveCapacity(unit.World.Scheduler.GameTimeInSeconds))
                        {
                            THelperBuild.SetBuildList(unit, null, THelperBuild.GetBuildListVersion(unit) + 1);
                        }
                        else
                        {
                            THelperBuild.SetBuildList(unit, newBuildList, THelperBuild.GetBuildListVersion(unit) + 1);
                        }

                        // Stays null unless a move order is needed, so a unit spawned near a rally
                        // point at the nexus gets no initial order.
                        TList<TCommandAtomicOnUnit> buildingUnitList = null;

                        // A move order to the rally point is added only when the rally point lies
                        // beyond the nexus radius.
                        if (THelperGeom.Distance2D(THelperBuild.GetRallyPoint(unit), unit.Position2D) > this.RetrieveRadius())
                        {
                            buildingUnitList = new TList<TCommandAtomicOnUnit>();
                            TCommandCreateOrder createOrder = new TCommandCreateOrder();
                            createOrder.ReceivedTime = unit.World.Scheduler.GameTimeInSeconds;
                            createOrder.OrderType = TAIConst.OrderMoveWithDestination;
                            createOrder.SetDestination(THelperBuild.GetRallyPoint(unit));
                            buildingUnitList.Add(createOrder);
                        }

                        // Spawns one unit of the built type for the owner, at the nexus position
                        // and orientation, passing the nexus radius plus 3 and the optional order
                        // list.
                        THelperSpawnFromServer.SpawnUnit(unit.World, unit.People, unit.Position2D, unit.Orientation2D, 1.0, newUnitTypeId, 0, null, null, buildingUnitList, this.RetrieveRadius() + 3);
                        // The free value records that a unit was just built, as opposed to the
                        // no-people value set on a change of owner.
                        unit.UnitType.SetFreeValue(unit, new TFreeValueNexus((int)Indice.State.Build));
                        // Statistics are created on first use, so recording the created unit
                        // always has an object to write to.
                        if (unit.World.Statistics == null)
                        {
                            unit.World.Statistics = new TStatistics();
                        }
                        unit.World.Statistics.AddCreatedUnit(unit.People, unitTypeTime.UnitType);
                    }
                    else
                    {
                        THelperBuild.SetBuildStartDate(unit, THelperBuild.GetBuildStartDate(unit) + 1);
                    }
                }
                else
                {
                    THelperBuild.SetBuildStartDate(unit, THelperBuild.GetBuildStartDate(unit) + 1);
                }
            }
            else
            {
                THelperBuild.SetCurrentBuild(unit, -1);
            }
        }

        /// <summary>
        /// Builds the wait of the build state from the stored start date and the current game time;
        /// nbSecondAlreadyElapsed is not used. The wait covers the remaining build time of the list
        /// head, a change of wanted people, and a change of the build-list property. The delegate
        /// passed with that watch tests whether the current build no longer matches the list head.
        /// </summary>
        private TCommand Build_CreateWaitingCommandFunction(TUnit unit, double nbSecondAlreadyElapsed)
        {
            TBuildDescriptor descriptor = THelperBuild.GetBuildDescriptor(unit);
            TList<TUnitTypeTime> list = descriptor.RetrieveBuildableUnits(unit.World.Scheduler.GameTimeInSeconds);
            double buildStartDate = THelperBuild.GetBuildStartDate(unit);
            int buildListVersion;
            TList<int> buildList = THelperBuild.GetBuildList(unit, out buildListVersion);
            int newUnitTypeId = buildList[0];
            TUnitTypeTime unitTypeTime = null;
            foreach (TUnitTypeTime unitTypeTimeTmp in list)
            {
                if (unitTypeTimeTmp.UnitType == newUnitTypeId)
                {
                    unitTypeTime = unitTypeTimeTmp;
                    break;
                }
            }
            int currentBuild = THelperBuild.GetCurrentBuild(unit);
            double remainingTimeFromNow = unitTypeTime.BuildTime - (unit.World.Scheduler.GameTimeInSeconds - buildStartDate);
            // Clamped to at least 0.01 seconds, so an overdue build still waits a little instead
            // of a zero or negative time. For example, a build time of 30, a start of 100 and a
            // game time of 135 give -5, which becomes 0.01.
            if (remainingTimeFromNow <= 0.01)
            {
                remainingTimeFromNow = 0.01;
            }
            return new TCommandConcurrent
            (
               new TCommandWait(remainingTimeFromNow),
               new TCommandWaitCondition
               (
                  delegate(TUnit u)
                  {
                      return u.People != this.GetWantedPeople(u);
                  }
               ),
               new TCommandWaitPropertyChange(this.PropertyTypeBuildList,
                  delegate(IContextGetter contextGetter)
                  {
                      return !this.IsCurrentBuildOk(contextGetter);
                  })
            );
        }

        /// <summary>
        /// Adapts the context getter used by property-change waits to the unit-based check below.
        /// </summary>
        private bool IsCurrentBuildOk(IContextGetter contextGetter)
        {
            return IsCurrentBuildOk(contextGetter.Unit);
        }

        /// <summary>
        /// True only when the build list is non-null and non-empty and its head equals the current
        /// build stored in the unit.
        /// </summary>
        private bool IsCurrentBuildOk(TUnit unit)
        {
            TBuildDescriptor descriptor = THelperBuild.GetBuildDescriptor(unit);
            descriptor.RetrieveBuildableUnits(unit.World.Scheduler.GameTimeInSeconds);
            int buildListVersion;
            TList<int> buildList = THelperBuild.GetBuildList(unit, out buildListVersion);
            if (buildList != null && buildList.Count > 0)
            {
                int currentBuild = THelperBuild.GetCurrentBuild(unit);
                return currentBuild == buildList[0];
            }
            return false;
        }

        /// <summary>
        /// The actual shape comes from RetrieveGroundCollision, which may still return null.
        /// </summary>
        public override bool HasGroundCollision()
        {
            return true;
        }

        /// <summary>
        /// Creation and loading both go through InitProperties.
        /// </summary>
        protected override void AfterCreateUnitOnMaster(TUnit unit)
        {
            base.AfterCreateUnitOnMaster(unit);
            InitProperties(unit);
        }

        /// <summary>
        /// The current build is reset to -1 on load too, so after loading, a build restarts from
        /// the list head with a new start date.
        /// </summary>
        protected override void AfterLoadUnitOnMaster(TUnit unit)
        {
            base.AfterLoadUnitOnMaster(unit);
            InitProperties(unit);
        }

        private void InitProperties(TUnit unit)
        {
            // Outside edit mode, a unit whose property holds no TBuildDescriptor receives the
            // template's descriptor. If the template has none, the property is left unchanged.
            if (!unit.World.IsEditMode && !(((unit.FindProperty(PropertyTypeBuildDescriptor) as TPropertyObject).ObjectValue) is TBuildDescriptor))
            {
                if (UnitTemplateData.BuildDescriptor != null)
                {
                    (unit.FindProperty(PropertyTypeBuildDescriptor) as TPropertyObject).ObjectValue = UnitTemplateData.BuildDescriptor;
                }
            }
            THelperBuild.SetCurrentBuild(unit, -1);
        }

        /// <summary>
        /// When the base check passes, saving fails with a message only if neither the template nor
        /// the unit's property supplies a build descriptor. A base failure is returned with the
        /// error the base set.
        /// </summary>
        public override bool CheckAndCorrectBeforeSaveInEditor(TUnit unit, out string error)
        {
            if (base.CheckAndCorrectBeforeSaveInEditor(unit, out error))
            {
                if (UnitTemplateData.BuildDescriptor == null && !(((unit.FindProperty(PropertyTypeBuildDescriptor) as TPropertyObject).ObjectValue) is TBuildDescriptor))
                {
                    error = "BuildDescriptor property must be defined";
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the master gets TBrainNexus, so state choice happens there.
        /// </summary>
        public override void InitOnMaster()
        {
            this.Brain = new TBrainNexus();
        }

        /// <summary>
        /// The ground polygon string is parsed and scaled by DefaultSize. A null or unparsable
        /// string gives no polygon. The occupation is always reported as not static.
        /// </summary>
        public override TPolygon2D RetrieveGroundCollision(TUnit unitNotToUseExceptForPolygon, out bool isGroundBlockedForLightUnit, out bool isStaticGroundOccupation)
        {
            isStaticGroundOccupation = false;
            isGroundBlockedForLightUnit = this.UnitTemplateData.IsGroundBlockedForLightUnit;
            if (this.UnitTemplateData.GroundCollision != null)
            {
                if (TPolygon2D.IsStringAPolygon(this.UnitTemplateData.GroundCollision))
                {
                    TPolygon2D polygon = TPolygon2D.ConvertStringToPolygon(this.UnitTemplateData.GroundCollision);
                    return polygon.Scale(this.UnitTemplateData.DefaultSize);
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// The full-blocking flag is copied from the template only when a valid polygon is
        /// returned; otherwise it stays false and null is returned.
        /// </summary>
        public override TPolygon2D_F RetrieveVisionBlockedPolygon(TUnit unit, out bool isVisionFullyBlocked)
        {
            isVisionFullyBlocked = false;
            if (this.UnitTemplateData.VisionBlockedPolygon != null)
            {
                if (TPolygon2D_F.IsStringAPolygon(this.UnitTemplateData.VisionBlockedPolygon))
                {
                    TPolygon2D_F polygon = TPolygon2D_F.ConvertStringToPolygon(this.UnitTemplateData.VisionBlockedPolygon);
                    isVisionFullyBlocked = this.UnitTemplateData.IsVisionFullyBlocked;
                    return polygon.Scale(this.UnitTemplateData.DefaultSize);
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Looks at live, started, shootable units other than the nexus inside the detection
        /// surface. The first people found is kept, and a neutral people is replaced by a later
        /// one. Any later non-neutral people that differs marks the area as contested. The result
        /// is that single non-neutral people when it differs from the owner. Otherwise, if the
        /// owner has ended its game, the result is people id 1; otherwise it is the owner. For
        /// example, units of two non-neutral peoples together keep the current owner.
        /// </summary>
        public TPeople GetWantedPeople(TUnit unit)
        {
            TPeople wantedPeople = null;
            bool isThereTwoPeopleInArea = false;
            foreach (TUnit otherUnit in unit.World.UnitGrid.Select(this.UnitTemplateData.DetectionSurface.GetBoundingBox(unit)))
            {
                // The bounding-box query only narrows the search; Intersect makes the exact test
                // against the detection surface.
                if (!otherUnit.Killed && otherUnit.UnitType.IsShootable && otherUnit.Started && otherUnit != unit && this.UnitTemplateData.DetectionSurface.Intersect(unit, otherUnit))
                {
                    if (wantedPeople == null || wantedPeople.IsNeutral())
                    {
                        wantedPeople = otherUnit.People;
                    }
                    else if (wantedPeople != otherUnit.People && !otherUnit.People.IsNeutral())
                    {
                        isThereTwoPeopleInArea = true;
                    }
                }
            }
            if (wantedPeople != null && wantedPeople != unit.People && !isThereTwoPeopleInArea && !wantedPeople.IsNeutral())
            {
                return wantedPeople;
            }
            else if (unit.World.EndedGamePeopleList.Contains(unit.People))
            {
                return unit.World.GetPeopleFromId(1);
            }
            return unit.People;
        }

        /// <summary>
        /// Grouped with buildings for selection.
        /// </summary>
        public override EUnitTypeSelectionCategory SelectionCategory()
        {
            return EUnitTypeSelectionCategory.UnitBuilding;
        }

        /// <summary>
        /// Built on first request and cached on the type, so every unit of this type shares one
        /// list; the unit and includeLevel0 are ignored.
        /// </summary>
        private TList<TSkill> m_SkillListRallyPoint;

        public override TList<TSkill> SkillListOrNull(TUnit unit, bool includeLevel0)
        {
            if (m_SkillListRallyPoint == null)
            {
                m_SkillListRallyPoint = new TList<TSkill>();

                TSkill skillSetRallyPoint = new TSkill();
                skillSetRallyPoint.Icon = TConst.GetSingleton().Image.InGameGUI.RallyPointIcon;
                skillSetRallyPoint.IsAvailable = null;
                skillSetRallyPoint.TargetType = new TSkillTargetTypeSetRallyPoint();
                (skillSetRallyPoint.TargetType as TSkillTargetTypeSetRallyPoint).MousePointer = TConst.GetSingleton().Image.Mouse.CursorRallyPoint;
                (skillSetRallyPoint.TargetType as TSkillTargetTypeSetRallyPoint).Range = 10000000;
                // The skill can always be used, and the rally point is set through
                // TSkillTargetTypeSetRallyPoint, which sends one property update per unit.
                skillSetRallyPoint.UsageType = new TSkillUsageTypeAlwaysAvailable();
                skillSetRallyPoint.StateOfUnit = new TStateDescriptorDoNothing();
                skillSetRallyPoint.NameToBeTranslated = "Set Rally-Point";
                m_SkillListRallyPoint.Add(skillSetRallyPoint);
            }

            return m_SkillListRallyPoint;
        }
    }
}
