/*
 * Defines a spawner unit type that waits, places a batch of units around itself, and then dies.
 * Prepare stores the spawn request in the spawner's properties: type ids, kill counts, an optional
 * type name, group, search radius and serialized commands. TBrainSpawner picks the Wait state
 * while the State property is 0 and the Spawn state otherwise, and leaving Wait sets State to 1.
 * Entering Spawn on the slave master builds one composite command that creates, configures and
 * starts each unit at a free position, then sends it as a single AI request. Leaving Spawn kills
 * the spawner.
 */
using Common.Generic;
using Message.Unit;
using Common.Unit;
using Common.Geom;
using Common.ODX;
using Common.CommandBase;
using Common.Helper;
using Common.CommandProtocol;
using System.Collections.Generic;
using System;
using Common.World;
using UnitTemplate.StateType;
using Common.Delaunay;

namespace UnitTemplate.UnitType
{ 
    /// <summary>
    /// Unit type whose instances exist only to spawn other units; its behaviour is driven by the
    /// two states created in Init and by the values Prepare writes into its properties.
    /// </summary>
    public class TUnitTypeSpawner : TGenericUnitTypeFromTemplate<TUnitTemplateData>
    {
        /// <summary>
        /// State handles filled by Init; TBrainSpawner returns one of them from LaunchThink.
        /// </summary>
        TStateType m_StateWait;
        public TStateType StateWait { get { return m_StateWait; } }
        TStateType m_StateSpawn;
        public TStateType StateSpawn { get { return m_StateSpawn; } }

        public TUnitTypeSpawner()
        {
        }

        /// <summary>
        /// Each getter reads a property slot by position, and Init registers the same seven
        /// properties in the order 0 to 6, so the two lists must stay aligned.
        /// </summary>
        public TPropertyTypeIntList PropertyTypeListUnitTypeVerId { get { return GetPropertyIntList(0); } }
        public TPropertyTypeInt PropertyTypeGroup { get { return GetPropertyInt(1); } }
        public TPropertyTypeIntList PropertyTypeListKills { get { return GetPropertyIntList(2); } }
        public TPropertyTypeString PropertyTypeCommandOnSpawnedUnit { get { return GetPropertyString(3); } }
        public TPropertyTypeString PropertyTypeUnitTypeName { get { return GetPropertyString(4); } }
        public TPropertyTypeDouble PropertyTypeLimitRadius { get { return GetPropertyDouble(5); } }
        public TPropertyTypeInt PropertyTypeState { get { return GetPropertyInt(6); } }


        public override double RetrieveVisionRadius(TUnit unit, out bool isStopByObstacles)
        {
            isStopByObstacles = true;
            return 0; // donc on ne verra que ce qui est visible par son porteur
        }

        public override bool HasGroundCollision()
        {
            return false;
        }

        public override EUnitTypeSelectionCategory SelectionCategory()
        {
            return EUnitTypeSelectionCategory.Polygon;
        }

        public override void Init(Message.Interface.IRessourceLoader ressourceLoader)
        {
            IsSelectionable = false;
            IsShootable = false;
            IsAlwaysVisibleIfNeutral = false;

            // Registration order here fixes the slot numbers used by the PropertyType getters
            // above.
            AddOrReUsePropertyIntList(TODX.GetSingleton(), "/CommonProperty/UnitType", false, "UnitType", false);
            AddOrReUsePropertyInt(TODX.GetSingleton(), "/CommonProperty/Group", false, "Group");
            AddOrReUsePropertyIntList(TODX.GetSingleton(), "/CommonProperty/Kills", false, "Kills", false);
            AddOrReUsePropertyString(TODX.GetSingleton(), "/CommonProperty/CommandOnSpawnedUnit", false, "CommandOnSpawnedUnit");
            AddOrReUsePropertyString(TODX.GetSingleton(), "/CommonProperty/UnitTypeName", false, "UnitTypeName");
            AddOrReUsePropertyDouble(TODX.GetSingleton(), "/CommonProperty/LimitRadius", false, "LimitRadius");
            AddOrReUsePropertyInt(TODX.GetSingleton(), "/CommonProperty/State", false, "State");

            m_StateWait = AddState(TODX.GetSingleton(), "Wait", "W", "/Spawner/Wait", false);
            // The Wait state's exit hook moves State from 0 to 1, which sends the brain to Spawn
            // on its next decision.
            new TStateTypeBuilderWait(false, false, 0.01, Wait_OnExitOnMasterOrSlaveOnly).Build(m_StateWait);

            m_StateSpawn = AddState(TODX.GetSingleton(), "Spawn", "S", "/Spawner/Spawn", false);
            // Spawn does its work on entry, holds with a wait command, and kills the spawner when
            // it is left.
            m_StateSpawn.CreateWaitingCommandOnMasterOrSlaveOnly = Spawn_CreateWaitingCommandFunction;
            m_StateSpawn.OnEnterOnSlave = Spawn_OnEnterOnSlave;
            m_StateSpawn.OnExitOnMasterOrSlaveOnly = Spawn_OnExitOnMasterOrSlaveOnly;
        }

        public override void InitOnMaster()
        {
            // The brain is only created on the master.
            Brain = new TBrainSpawner();
        }

        /// <summary>
        /// Switches the State property read by TBrainSpawner.LaunchThink so that the next state
        /// chosen is Spawn.
        /// </summary>
        void Wait_OnExitOnMasterOrSlaveOnly(TUnit unit)
        {
            (unit.FindProperty(PropertyTypeState) as TPropertyInt).IntValue = 1;
        }

        /// <summary>
        /// Gives the same TCommandWait(5) each time, whatever time has already elapsed.
        /// </summary>
        TCommand Spawn_CreateWaitingCommandFunction(TUnit unit, double nbSecondAlreadyElapsed)
        {
            return new TCommandWait(5);
        }

        /// <summary>
        /// The spawner is single-use: once Spawn ends, the unit is removed.
        /// </summary>
        void Spawn_OnExitOnMasterOrSlaveOnly(TUnit unit)
        {
            unit.Kill();
        }

        void Spawn_OnEnterOnSlave(TUnit unit)
        {
            // Only the slave master builds and sends the spawn request.
            if (unit.IsSlaveMaster)
            {
                bool isavatar = unit.World.ContainsAvatar();
                string unitTypeName = (unit.FindProperty(PropertyTypeUnitTypeName) as TPropertyString).StringValue;
                var unitTypeVerIdList = (unit.FindProperty(PropertyTypeListUnitTypeVerId) as TPropertyIntList).IntList.Clone();
                var listKills = (unit.FindProperty(PropertyTypeListKills) as TPropertyIntList).IntList.Clone();
                int groupId = (unit.FindProperty(PropertyTypeGroup) as TPropertyInt).IntValue;

                // Polygons inserted into the triangulation during the search, kept so they can be
                // removed after the request is sent.
                var pairCdtList = new TList<TPair<TDelaunayPolygon, TDelaunayPolygon>>();

                // Collects every create, set-property, custom and start command for all spawned
                // units into one request.
                TCommandWithLocalVariable cCommandWithLocalVariable = new TCommandWithLocalVariable();
                cCommandWithLocalVariable.List = new TList<TCommandAtomic>();

                // Local variable ids link each follow-up command to the unit its
                // TCommandCreateUnit produced.
                int nextFreeLocalVariableId = 0;
                double limitRadius = (unit.FindProperty(PropertyTypeLimitRadius) as TPropertyDouble).DoubleValue; // limite de la radiale maximum, après on arrête de spawn

                // Each pass consumes either the type name or one id, so the loop ends. With a name
                // and ids [7, 9], the name is handled first, then 9, then 7.
                while (unitTypeVerIdList.Count > 0 || unitTypeName != null)
                {
                    TCommandWithLocalVariable commandList = null; // c'est la commande indiquée a faire sur l'unité engendrée
                    TList<string> deserializeErrorList;
                    // Deserialized inside the loop so each spawned unit gets its own command
                    // objects; their UnitLocalVariableId is overwritten below.
                    if ((unit.FindProperty(PropertyTypeCommandOnSpawnedUnit) as TPropertyString).StringValue != null)
                        commandList = TODX.GetSingleton().DeserializeObjectFromString<TCommandWithLocalVariable>((unit.FindProperty(PropertyTypeCommandOnSpawnedUnit) as TPropertyString).StringValue, out deserializeErrorList, new TODXSerializer(TODX.GetSingleton(), true));

                    // Incremented before use, so ids start at 1, and a pass that places nothing
                    // still uses up an id.
                    nextFreeLocalVariableId++;

                    TUnitType unitType;
                    int nbKill = 0;
                    // The named type is used once and then cleared, and it never receives a kill
                    // count.
                    if (unitTypeName != null)
                    {
                        unitType = TODX.GetSingleton().ODXDatabase.GetObject<TUnitType>(unitTypeName);
                        unitTypeName = null;
                        nbKill = 0;
                    }
                    else
                    {
                        // Ids and kill counts are popped together from the end, so the Kills entry
                        // for an id must sit at the same position.
                        int tid = unitTypeVerIdList.RemoveLastAndReturnIt();
                        nbKill = listKills.RemoveLastAndReturnIt();
                        unitType = TUnitTemplateData.GetUnitTypeFromIdVer(tid);
                    }


                    // The spawn is blocked only when the type is active, the owner is a player,
                    // the world is multiplayer and the owner already has
                    // NB_LIMIT_ACTIVE_UNITS_PAR_PLAYER active units. A blocked entry is still
                    // consumed.
                    bool testNbUnit = !unitType.IsActive() || !unit.People.IsPlayer || !unit.World.IsMultiPlayer || unit.People.RetrieveNbActiveUnits() < TWorld.NB_LIMIT_ACTIVE_UNITS_PAR_PLAYER;

                    if (testNbUnit)
                    {
                        // Artifact templates are spawned only when the world contains an avatar.
                        if (isavatar || !(unitType is TUnitTemplateArtifact))
                        {
                            bool found = false;
                            TVector2D tposN = TVector2D.Zero;
                            // Searches outward from the spawner up to limitRadius; the delegate
                            // rejects a candidate point that is already taken by a unit of the
                            // same type.
                            found = unit.World.WorldClientData.FindClosestFreePosition(unitType, unit.Position2D, 1, unitType.RetrieveRadius(), limitRadius, out tposN, delegate (TVector2D v, TRestrictedCollisionSpace r)
                            {
                                // A 0.3 box around the candidate is used to query nearby units; a
                                // unit of the same type closer than 0.5 makes the point unusable.
                                TBoundingBox2D b = new TBoundingBox2D(v, 0.3);
                                if (r != null)
                                {
                                    // When the restricted space fully contains the box, only its
                                    // own grid is consulted and the world grid is skipped.
                                    if (r.RestrictedBoundingBox.Contains(b))
                                    {
                                        foreach (var uu in r.RestrictedGrid.Select(b))
                                            if (uu.UnitType == unitType && THelperGeom.Distance2D(v, uu.Position2D) < 0.5)
                                                return false;
                                        return true;
                                    }
                                }

                                foreach (var uu in unit.World.UnitGrid.Select(b))
                                    if (uu.UnitType == unitType && THelperGeom.Distance2D(v, uu.Position2D) < 0.5)
                                        return false;
                                return true;
                            });

                            if (found)
                            {
                                // The unit is created unstarted so the Level value and the custom
                                // commands are attached before TCommandStartUnit, added last,
                                // starts it.
                                TCommandCreateUnit cc = new TCommandCreateUnit();
                                cc.MatrixPosition = tposN;
                                cc.MatrixOrientation = new TVector2D(1, 0);
                                cc.MatrixScale = 1;
                                cc.PeopleId = unit.People.Id;
                                cc.Started = false;
                                cc.UnitType = unitType;
                                cc.GroupId = groupId;
                                cc.LocalVariableId = nextFreeLocalVariableId;


                                cCommandWithLocalVariable.List.Add(cc);

                                // Puts the kill count into the spawned type's Level property, only
                                // if that type lists the property and the count is positive.
                                TPropertyType propertyKills = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>("/CommonProperty/Level");
                                if (unitType.PropertyList != null)
                                {
                                    int indicePropertyKills = unitType.PropertyList.IndexOf(propertyKills);
                                    if (indicePropertyKills >= 0 && nbKill > 0)
                                    {
                                        TCommandSetPropertyInt cSetProp3 = new TCommandSetPropertyInt();
                                        cSetProp3.UnitLocalVariableId = nextFreeLocalVariableId;
                                        cSetProp3.PropertyIndice = indicePropertyKills;
                                        cSetProp3.TargetInt = nbKill;
                                        cCommandWithLocalVariable.List.Add(cSetProp3);
                                    }
                                }

                                if (commandList != null)
                                {
                                    // Retargets every custom command at the unit just created;
                                    // each entry is expected to be a TCommandAtomicOnUnit.
                                    foreach(var c in commandList.List)
                                        (c as TCommandAtomicOnUnit).UnitLocalVariableId = nextFreeLocalVariableId;
                                    cCommandWithLocalVariable.List.AddRange(commandList.List);
                                }



                                TCommandStartUnit cStart = new TCommandStartUnit();
                                cStart.UnitLocalVariableId = nextFreeLocalVariableId;
                                cCommandWithLocalVariable.List.Add(cStart);
                            }


                            // Only needed while more ids remain; the last placement and placements
                            // after an exhausted list skip it.
                            if (unitTypeVerIdList.Count > 0)
                            {
                                bool dummy, dummy2;
                                // The footprint polygon is moved into world space at tposN with
                                // the same orientation and scale given to the created unit.
                                var tPoly = unitType.RetrieveGroundCollision(null, out dummy, out dummy2);
                                if (tPoly != null)
                                {
                                    var tMatLocal = TMatrix2D.CreateLocalToWorld(tposN, new TVector2D(1, 0), 1);
                                    TPolygon2D groundWorld = tMatLocal.Multiply(tPoly);

                                    TDelaunayPolygon a, b;
                                    unit.World.WorldClientData.AddPolygonToCDT_IFP(groundWorld, false, true, dummy, out a, out b); // pour que le prochain point cherché, ne soit pas au même endroit que celui déjà trouvé

                                    TPair<TDelaunayPolygon, TDelaunayPolygon> paircdt = new TPair<TDelaunayPolygon, TDelaunayPolygon>(a, b);
                                    pairCdtList.Add(paircdt);
                                }
                            }
                        }
                    }
                }

                // Nothing is sent when no position was found or every entry was blocked.
                if (cCommandWithLocalVariable.List.Count > 0)
                    unit.UnitClientData.SendAIRequest(cCommandWithLocalVariable);

                // The footprints were only for the search; they are taken out of the triangulation
                // once the request has been built.
                foreach (TPair<TDelaunayPolygon, TDelaunayPolygon> t in pairCdtList)
                {
                    unit.World.WorldClientData.RemovePolygonFromCDT(t.First, t.Second);
                }
            }
        }

        /// <summary>
        /// Writes a spawn request into the spawner's properties for Spawn_OnEnterOnSlave to read
        /// later. A null group becomes group id 0, and null commands clear the stored string. State
        /// is not touched here.
        /// </summary>
        internal void Prepare(TUnit unit, TList<int> unitTypeVerIdList, TList<int> listKills, string unitTypeNameOrNull, TGroup groupOrNull, TList<TCommandAtomicOnUnit> commandListOnSpawnedUnitOrNull, double limitRadius)
        {
            int groupId = 0;
            if (groupOrNull != null)
                groupId = groupOrNull.Id;

            (unit.FindProperty(PropertyTypeListUnitTypeVerId) as TPropertyIntList).SetIntList(unitTypeVerIdList, 0);
            (unit.FindProperty(PropertyTypeGroup) as TPropertyInt).IntValue = groupId;
            (unit.FindProperty(PropertyTypeListKills) as TPropertyIntList).SetIntList(listKills, 0);
            (unit.FindProperty(PropertyTypeUnitTypeName) as TPropertyString).StringValue = unitTypeNameOrNull;
            (unit.FindProperty(PropertyTypeLimitRadius) as TPropertyDouble).DoubleValue = limitRadius;

            if (commandListOnSpawnedUnitOrNull != null)
            {
                // The commands are wrapped in a TCommandWithLocalVariable so they serialize to a
                // single string, which Spawn_OnEnterOnSlave deserializes back into that type.
                TCommandWithLocalVariable v = new TCommandWithLocalVariable();
                v.List = new TList<TCommandAtomic>();
                v.List.AddRange(commandListOnSpawnedUnitOrNull.ToArray());
                string s = TODX.GetSingleton().SerializeObjectToString(v, new TODXSerializer(TODX.GetSingleton(), true));
                (unit.FindProperty(PropertyTypeCommandOnSpawnedUnit) as TPropertyString).StringValue = s;
            }
            else
                (unit.FindProperty(PropertyTypeCommandOnSpawnedUnit) as TPropertyString).StringValue = null;
        }

    }

    /// <summary>
    /// Signature for sending a move order with a formation to a list of units toward a target
    /// position, through an ISendAIRequest.
    /// </summary>
    public delegate void SendMoveOrderWithFormation_WithoutLock(ISendAIRequest sendAIRequest, TKillableList<TUnit> orderGroup, TList<TUnit> unitList, TVector2D targetPosition, EFormationType formationType, TOrderType orderType);

    /// <summary>
    /// Brain of spawner units: it maps the State property onto the two spawner states and passes no
    /// state parameter.
    /// </summary>
    public class TBrainSpawner : TBrain
    {
        public TBrainSpawner()
        {
        }

        protected override TStateType LaunchThink(TUnit unit, out TStateParam stateParam)
        {
            TUnitTypeSpawner us = unit.UnitType as TUnitTypeSpawner; // peut être pas un spawner si linkedobject

            // 0 selects Wait; any other value, including the 1 set when Wait exits, selects Spawn.
            int state = (unit.FindProperty(us.PropertyTypeState) as TPropertyInt).IntValue;
            if (state == 0)
            {
                stateParam = null;
                return us.StateWait;
            }
            else
            {
                stateParam = null;
                return us.StateSpawn;
            }
        }
    }
}

namespace UnitTemplate.StateType
{
    /// <summary>
    /// Exposes per-unit durations before and after a shot.
    /// </summary>
    public interface IGetShootDuration
    {
        double GetDurationPreShoot(TUnit unit);
        double GetDurationPostShoot(TUnit unit);
    }
}
