/*
 * Defines a script command that moves a selected group of units into another faction in one atomic
 * step. IsValid checks the faction id and the selecter against the world before use, and
 * SetLogScript optionally attaches a log. ExecuteAtomic resolves the faction and the group at run
 * time and reassigns every unit.
 */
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
using UnitTemplate.Common;

namespace UnitTemplate.CommandScript
{
    [ODXDoc( Name = "Change Faction",
        Tip = "Units faction changed to new faction.")]
    public class TCommandChangePeople : TCommandAtomic, IScriptCommand
    {
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Units to change faction.")]
        [ODX]
        public TGroupSelecter UnitListSelecter;

        [ODXConstraintIsPeopleNotNull(Tip = "New Faction.")]
        [ODX]
        public int Faction;

        /// <summary>
        /// Stays null unless SetLogScript is called; when null, execution writes no log.
        /// </summary>
        ILog m_LogScriptOrNull = null;

        public TCommandChangePeople()
        { }

		/// <summary>
		/// The faction is checked first. The selecter's own IsValid then decides the result and may
		/// overwrite error.
		/// </summary>
		public bool IsValid(TWorld world, out string error)
		{
            if (world.GetPeopleFromId(Faction) == null)
            {
                error = "Unknown Faction Id=" + Faction;
                return false;
            }

            error = null;
            return UnitListSelecter != null && UnitListSelecter.IsValid(world, out error);
		}

        public void SetLogScript(ILog logScriptOrNull)
        {
            m_LogScriptOrNull = logScriptOrNull;
        }

        /// <summary>
        /// The group is resolved at execution time, so it reflects the units present then. Each
        /// unit in it gets the same TPeople instance.
        /// </summary>
        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            base.ExecuteAtomic(contextGetter);
            TPeople people = contextGetter.World.GetPeopleFromId(Faction);
            TGroup selectedGroup = UnitListSelecter.GetGroup(contextGetter.World);
            foreach (TUnit unit in selectedGroup.UnitList)
            {
                unit.People = people;
            }
            if (m_LogScriptOrNull != null)
            {
                // The message is built in a lambda, so the string is only composed if the log asks
                // for it.
                m_LogScriptOrNull.Log(1, () => "Faction changed to " + people.Id + " for " + selectedGroup.UnitList.Count + " units.");
            }
        }
    }
}
