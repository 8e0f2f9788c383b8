using Common.Geom;
using Common.ODX;
using Common.Unit;
using Common.World;

namespace Common.CommandProtocol
{
    /// <summary>
    /// Makes the unit use the artifact IdArtifact on the target unit (when TargetUnitId is set) or
    /// at TargetPosition, through its unit type.
    /// </summary>
    public class TCommandUseArtifact : TCommandAtomicOnUnit
    {
        [ODX]
        public int IdArtifact;
        [ODX]
        public int TargetUnitId;
        [ODX]
        public TVector2D TargetPosition;
        [ODX]
        public int RandomIntBetweenZeroAnd99;

        public TCommandUseArtifact()
            : base()
        {
        }

        public TCommandUseArtifact(int randomIntBetweenZeroAnd99)
            : this()
        {
            RandomIntBetweenZeroAnd99 = randomIntBetweenZeroAnd99;
        }

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            TUnit unit_IFP = GetUnit_IFP(contextGetter);
            if (unit_IFP != null)
            {
                TUnit targetUnit;
                contextGetter.World.UnitDico.TryGetValue(TargetUnitId, out targetUnit);
                unit_IFP.UnitType.UseArtifact(unit_IFP, IdArtifact, targetUnit, TargetPosition, RandomIntBetweenZeroAnd99);
            }
        }
    }
}
