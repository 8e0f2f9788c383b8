/*
 * Kills the charm with CharmId on the command's unit. The unit's charm list is scanned, and the
 * loop stops at the first charm whose Id matches. A missing unit, a null list or no match leaves
 * everything as is.
 */
using Common.CommandBase;
using Common.ODX;
using Common.Unit;
using Common.World;

namespace Common.CommandProtocol
{
    public class TCommandKillCharm : TCommandAtomicOnUnit
    {
        [ODX]
        public int CharmId;

        public TCommandKillCharm()
            : base()
        {
        }

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            TUnit target = GetUnit_IFP(contextGetter);
            if (target != null && target.CharmListOrNull != null)
            {
                foreach (TCharm charm in target.CharmListOrNull)
                {
                    if (charm.Id == CharmId)
                    {
                        charm.Kill();
                        break;
                    }
                }
            }
        }
    }
}
