/*
 * Holds the threshold pair for experience parts where a higher count is better. By the editor
 * tips, nothing is won under MinNb and the full share above MaxNb. IsOk requires MinNb strictly
 * below MaxNb, and Best shows MaxNb as the goal.
 */
using Common.ODX;
using Common.Unit;

namespace UnitTemplate.Common {
    public abstract class TXPPart_PositiveResource : TXPPart_Resource {
        #region ODX
        [ODXAttribute]
        [ODXConstraintIsIntPositiveOrZero(Tip = "Above this number, player wins all XP.")]
        public int MaxNb;

        [ODXAttribute]
        [ODXConstraintIsIntPositiveOrZero(Tip = "Under this number, player does not win any XP.")]
        public int MinNb;
        #endregion

        public override bool IsOk(out string error) {
            // Equal bounds are rejected as well: MinNb 5 with MaxNb 5 fails, while MinNb 0 with
            // MaxNb 5 passes.
            if (MinNb >= MaxNb) {
                error = "MaxNb must be longer than MinNb";
                return false;
            }
            else {
                error = null;
                return true;
            }
        }

        public override double ProportionDone(global::Common.World.TWorld world, TPeople playerPeople) {
            return 0.0;
        }

        public override string Best {
            get {
                return MaxNb.ToString();
            }
        }

    }

}
