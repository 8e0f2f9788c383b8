/*
 * Holds a scripted command's settings: a tag location, a faction and a radius between 1 and 15. It
 * validates that the location is a tag and that the faction exists. Execution is handed to a
 * TRuntimeCmdRemoveFogOfWar created per run in the AI scheduler phase. The command is non-atomic,
 * with an unknown duration.
 */
using Common.CommandBase;
using Common.RealTime;
using Common.ODX;
using Common.World;
using Common.CommandScript;
using Common.Unit;

using Common.Interface;

using UnitTemplate.UnitType;

namespace UnitTemplate.CommandScript
{
    [ODXDoc(Name = "Remove Fog Of War", Tip = "Remove Fog Of War around a location.")]
    public class TCommandRemoveFogOfWar : TCommand, IScriptCommand
    {
        [ODX]
        [ODXConstraintIsUnitNotNull(Tip = "Location.", UnitFilterType = typeof(TUnitFilterTag))]
        public int Location;
        [ODX]
        [ODXConstraintIsPeopleNotNull(Tip = "Faction which will see.")]
        public int Faction;
        [ODX]
        [ODXConstraintIsDoubleBorne(Tip = "Radius.", Min = 1, Max = 15)]
        public double Radius;

        /// <summary>
        /// Null until SetLogScript is called; it is read through the internal LogScriptOrNull
        /// property.
        /// </summary>
        private ILog m_LogScriptOrNull;

        internal ILog LogScriptOrNull { get { return m_LogScriptOrNull; } }

        public TCommandRemoveFogOfWar()
            : base()
        {
        }

        /// <summary>
        /// Checks stop at the first failure: the location must exist and be a tag, then the faction
        /// must exist. Radius is not checked here.
        /// </summary>
        public bool IsValid(TWorld world, out string error)
        {
            TUnit unitOrNull;
            if (!world.UnitDico.TryGetValue(Location, out unitOrNull))
            {
                error = "Unknown Location with Id=" + Location;
                return false;
            }
            if (!(unitOrNull.UnitType is TUnitTemplateBalise))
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
            return new TRuntimeCmdRemoveFogOfWar(this);
        }

        public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
        {
            return contextGetter.World.Scheduler.PhaseAI;
        }

        /// <summary>
        /// Never atomic, and its schedule data gives no known length.
        /// </summary>
        public override bool IsAtomic
        {
            get
            {
                return false;
            }
        }

        public override TTimeInterval GetScheduleData()
        {
            return TTimeInterval.CreateUnknown();
        }
    }
}
