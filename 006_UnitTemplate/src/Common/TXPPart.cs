/*
 * Sets the contract for one weighted share of a map's experience reward. Each part carries a
 * Percent from 1 to 100 and reports whether it is valid, its progress, its best value, its
 * category name and a documentation line.
 */
using Common.ODX;
using Common.Unit;

namespace UnitTemplate.Common {
    public abstract class TXPPart : TSuper {
        #region ODX
        [ODXAttribute]
        [ODXConstraintIsIntBorne(Min = 1, Max = 100, Tip = "Percent of total XP depending on this item.")]
        public int Percent;
        #endregion
        public abstract bool IsOk(out string error);
        public abstract double ProportionDone(global::Common.World.TWorld world, TPeople playerPeople);
        public abstract string Best { get; }
        public abstract string Category { get; }
        public abstract string GetDocumentation();
    }

}
