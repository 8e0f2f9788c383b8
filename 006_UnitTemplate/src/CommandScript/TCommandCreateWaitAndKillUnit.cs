/*
 * Defines a script command that spawns one unit at a tag location and keeps it alive only while
 * the command lives. The command holds the ODX settings, checks them in IsValid, and creates a
 * TRuntimeCmdCreateWaitAndKillUnit in the AI phase. Run spawns the unit into its own group and
 * then does nothing more. When the runtime command is killed, OnKilled kills every unit in that
 * group.
 */
using System;
using Common.Base;
using Common.CommandBase;
using Common.Generic;
using Common.Interface;
using Common.ODX;
using Common.RealTime;
using Common.Unit;
using Common.Geom;
using Common.World;
using Common.CommandScript;
using Common.CommandProtocol;
using Common.Avatar;
using Message.Ressource;
using Common.Helper;
using UnitTemplate.Common;
using UnitTemplate.UnitType;
using UnitTemplate.Helper;

namespace UnitTemplate.CommandScript
{
    [ODXDoc( Name = "Create, Sleep, and Kill Unit",
        Tip = "Create a Unit, then sleep. Kill unit when killed.")]
    public class TCommandCreateWaitAndKillUnit : TCommand, IScriptCommand
    {
        [ODX]
        [ODXConstraintIsUnitType(Tip = "Unit Type.")]
        public int UnitType;

        [ODX]
        [ODXConstraintIsUnitNotNull(Tip = "Location of unit.", UnitFilterType = typeof(TUnitFilterTag))]
        public int Location;

        [ODXConstraintIsPeopleNotNull(Tip = "Faction of unit.")]
        [ODX]
        public int Faction;

        [ODXConstraintIsBoolean(Tip = "Adjust kills with map difficulty")]
        [ODX]
        public bool UseMapDifficultyBonus;

        ILog m_LogScriptOrNull = null;

        internal ILog LogScriptOrNull { get { return m_LogScriptOrNull; } }

        public TCommandCreateWaitAndKillUnit()
        { }

		/// <summary>
		/// Location must exist in UnitDico and be a tag (TUnitTemplateBalise), and Faction must
		/// resolve to a people. Unlike the random-move command, a zero Location is not allowed.
		/// </summary>
		public bool IsValid(TWorld world, out string error)
		{
            TUnit unit;
            if (world.UnitDico.TryGetValue(Location, out unit) == false)
            {
                error = "Unknown Location with Id=" + Location;
                return false;
            }
            if ((unit.UnitType is TUnitTemplateBalise) == false)
            {
                error = "Location with Id=" + Location + " is not a Tag";
                return false;
            }
            if (world.GetPeopleFromId(Faction) == null)
            {
                error = "Unknown Faction with Id=" + Faction;
                return false;
            }

            error = null;
            return true;
		}

        public void SetLogScript(ILog logScriptOrNull)
        {
            m_LogScriptOrNull = logScriptOrNull;
        }

        public override TRuntimeCmd CreateRuntimeCmd()
        {
            return new TRuntimeCmdCreateWaitAndKillUnit(this);
        }

        public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
        {
            return contextGetter.World.Scheduler.PhaseAI;
        }

        public override bool IsAtomic
        {
            get { return false; }
        }

        public override TTimeInterval GetScheduleData()
        {
            return TTimeInterval.CreateUnknown();
        }
    }

    /// <summary>
    /// Holds only the group created by Run, which OnKilled uses to find the spawned unit.
    /// </summary>
    public class TRuntimeCmdCreateWaitAndKillUnit : TRuntimeCmd
    {
        TGroup m_Group = null;

        public TRuntimeCmdCreateWaitAndKillUnit(TCommand command) : base(command)
        { }

        /// <summary>
        /// No timer is started here. The unit stays until something kills this runtime command.
        /// Location is read straight from UnitDico, so IsValid must have passed.
        /// </summary>
        public override void Run(IContextGetter contextGetter)
        {
            TCommandCreateWaitAndKillUnit cmd = (Command as TCommandCreateWaitAndKillUnit);
            // Create a unit
            TVector2D location = contextGetter.World.UnitDico[cmd.Location].Position2D;
            TPeople peopleOfUnit = contextGetter.World.GetPeopleFromId(cmd.Faction);
            TUnitTypeSpawner unitTypePlayer = TODX.GetSingleton().ODXDatabase.GetObject<TUnitTypeSpawner>("/UTV/Spawner");
            TList<int> list1 = new TList<int>();
            // Parallel lists handed to SpawnUnit: one unit type and one matching value. The value
            // is AdjustKillsWithMapDifficulty(0, world) with the bonus on, or 0 otherwise.
            TList<int> list2 = new TList<int>();
            list1.Add(cmd.UnitType);
            if (cmd.UseMapDifficultyBonus)
            {
                list2.Add(THelperSpawnFromServer.AdjustKillsWithMapDifficulty(0, contextGetter.World));
            }
            else
            {
                list2.Add(0);
            }
            // A dedicated group lets OnKilled remove exactly the units spawned here.
            m_Group = contextGetter.World.CreateNewEmptyGroup(null);
            THelperSpawnFromServer.SpawnUnit(contextGetter.World, peopleOfUnit, location, new TVector2D(1.0, 0.0), 1.0,
                                    list1, list2, null, m_Group, null, 3.0);
            if (cmd.LogScriptOrNull != null)
            {
                cmd.LogScriptOrNull.Log(0, () => "Unit spawned at " + location.ToDisplayableString());
            }
        }

		/// <summary>
		/// The command is read before base.OnKilled runs, and the group's units are killed
		/// afterwards. Killing this command therefore also removes its unit.
		/// </summary>
		protected override void OnKilled()
		{
            TCommandCreateWaitAndKillUnit cmd = (Command as TCommandCreateWaitAndKillUnit);
            base.OnKilled();
            m_Group.UnitList.KillAllElements();
            if (cmd.LogScriptOrNull != null) cmd.LogScriptOrNull.Log(0, () => "Kill unit previously spawned");
        }
    }
}
