/*
 * Holds the threshold pair for experience parts where a lower count is better. By the editor tips,
 * the full share is won under MinNb and none above MaxNb. IsOk requires MinNb strictly below
 * MaxNb, and Best shows MinNb as the target.
 */
using Common.ODX;
using Common.Unit;

namespace UnitTemplate.Common {
    public abstract class TXPPart_NegativeResource : TXPPart_Resource {
        #region ODX
        [ODXAttribute]
        [ODXConstraintIsIntPositiveOrZero(Tip = "Above this number, player does not win any XP.")]
        public int MaxNb;

        [ODXAttribute]
        [ODXConstraintIsIntPositiveOrZero(Tip = "Under this number, player wins all XP.")]
        public int MinNb;
        #endregion

        public override bool IsOk(out string error) {
            // Equal bounds also fail: MinNb 3 with MaxNb 3 is rejected, while MinNb 0 with MaxNb 1
            // passes.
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
            return 1.0;
        }

        public override string Best {
            get {
                return MinNb.ToString();
            }
        }

    }

}
