/*
 * Starts a charm of CharmType with CharmId on the command's unit via LaunchCharm, optionally
 * naming the unit that cast it. Nothing happens when the target unit cannot be resolved.
 */
using Common.CommandBase;
using Common.ODX;
using Common.RealTime;
using Common.Unit;
using Common.World;
using Common.Protocol;

namespace Common.CommandProtocol
{
    public class TCommandCreateCharm : TCommandAtomicOnUnit
    {
        [ODX]
        public TCharmType CharmType;
        [ODX]
        public int CharmId;
        [ODX]
        public bool IsFromCaracteristics;
        [ODX]
        public int ShooterId;

        public TCommandCreateCharm()
            : base()
        {

        }

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            TUnit target = GetUnit_IFP(contextGetter);
            if (target != null)
            {
                TUnit shooterInfoOrNull = null;
                // The shooter is optional. A ShooterId of 0 or less, or one not in the world's
                // unit dictionary, passes null to LaunchCharm instead of failing.
                if (ShooterId > 0 && contextGetter.World.UnitDico.ContainsKey(ShooterId))
                {
                    shooterInfoOrNull = contextGetter.World.UnitDico[ShooterId];
                }

                target.LaunchCharm(CharmType, CharmId, IsFromCaracteristics, shooterInfoOrNull);
            }
        }
    }
}
