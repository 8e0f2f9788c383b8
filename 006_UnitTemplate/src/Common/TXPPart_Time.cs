/*
 * Scores an experience part by how long the map took, read from the world's end-of-game info. It
 * gives the full share at or under MinTimeInSeconds, nothing from MaxTimeInSeconds on, and a
 * linear drop in between. IsOk requires Min strictly below Max.
 */
using System.Linq;

using Common.ODX;
using Common.World;
using Common.Unit;

namespace UnitTemplate.Common {
    [ODXDoc(Name = "XP from Time", Tip = "Gives XP if player is fast enough to finish map.")]
    public class TXPPart_Time : TXPPart {
        #region ODX
        [ODXAttribute]
        [ODXConstraintIsIntPositiveOrZero(Tip = "Under this number of seconds, player wins all XP.")]
        public int MinTimeInSeconds;

        [ODXAttribute]
        [ODXConstraintIsIntPositiveOrZero(Tip = "Above this number of seconds, player does not win any XP.")]
        public int MaxTimeInSeconds;
        #endregion

        public override bool IsOk(out string error) {
            if (MinTimeInSeconds >= MaxTimeInSeconds) {
                error = "MaxTimeInSeconds must be longer than MinTimeInSeconds";
                return false;
            }
            else {
                error = null;
                return true;
            }
        }

        public override double ProportionDone(global::Common.World.TWorld world, TPeople playerPeople) {
            // If Min were not below Max, these first two branches would catch every time, so the
            // division below only ever runs with a positive divisor.
            if (world.EndOfGameInfo.TotalGameTimeInSeconds <= MinTimeInSeconds) {
                return 1.0;
            }
            else if (world.EndOfGameInfo.TotalGameTimeInSeconds >= MaxTimeInSeconds) {
                return 0.0;
            }
            else {
                // Min 60, Max 180 and a finish at 90 give (180-90)/(180-60) = 0.75.
                return (double)(MaxTimeInSeconds - world.EndOfGameInfo.TotalGameTimeInSeconds) / (double)(MaxTimeInSeconds - MinTimeInSeconds);
            }
        }

        public override string Best {
            get {
                // Best and the documentation line both show MinTimeInSeconds, the time needed for
                // the full share, formatted by THelperGameTime.
                return global::Common.Helper.THelperGameTime.ConvertGameTimeToString(MinTimeInSeconds, true, true);
            }
        }

        public override string Category {
            get {
                return "Time";
            }
        }

        public override string GetDocumentation() {
            return Percent + "%: Try to finish game in less than " + global::Common.Helper.THelperGameTime.ConvertGameTimeToString(MinTimeInSeconds, true, true);
        }
    }

}
