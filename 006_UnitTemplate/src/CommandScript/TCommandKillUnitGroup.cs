/*
 * Kills every unit of a selected group that is not already dead, using either a technical death or
 * a natural death depending on IsTechnicalDeath. Each kill is logged when a log sink is set. The
 * group is resolved from the world when the command executes, not when it is validated.
 */
using Common.CommandBase;
using Common.ODX;
using Common.World;
using Common.CommandScript;
using Common.Unit;
using Common.Interface;
using UnitTemplate.Common;
using Common.Generic;

namespace UnitTemplate.CommandScript
{
    [ODXDoc(Name = "Kill units", Tip = "Kill Group of Units.")]
    public class TCommandKillUnitGroup : TCommandAtomic, IScriptCommand
    {
        protected ILog m_LogScriptOrNull;
        internal ILog LogScriptOrNull { get { return m_LogScriptOrNull; } }

        [ODX]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Units to Kill.")]
        public TGroupSelecter UnitListSelecter;
        [ODXConstraintIsBoolean(Tip = "No FX neither Cadaver.")]
        [ODX]
        public bool IsTechnicalDeath;

        public TCommandKillUnitGroup()
            : base()
        {
        }

        public bool IsValid(TWorld world, out string error)
        {
            error = null;
            // Only the selecter is checked here; with a null selecter the method returns false and
            // error stays null.
            return (UnitListSelecter != null && UnitListSelecter.IsValid(world, out error));
        }

        public void SetLogScript(ILog logScriptOrNull)
        {
            m_LogScriptOrNull = logScriptOrNull;
        }

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            base.ExecuteAtomic(contextGetter);

            TGroup unitGroup = UnitListSelecter.GetGroup(contextGetter.World);
            // Loops over a copy so the group's list can change as units die without disturbing the
            // iteration.
            TList<TUnit> unitList = unitGroup.UnitList.CopyOfList();
            foreach (TUnit unit in unitList)
            {
                // Units that are already dead are skipped and not logged.
                if (!unit.Killed)
                {
                    if (IsTechnicalDeath)
                    {
                        unit.Kill();
                    }
                    else
                    {
                        unit.KillNaturalDeath(null);
                    }
                    if (LogScriptOrNull != null)
                        LogScriptOrNull.Log(1, delegate() { return "Unit " + unit.Id + " Killed."; });
                }
            }
        }
    }
}
