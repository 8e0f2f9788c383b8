/*
 * Defines an experience part for enemy units killed. It takes its thresholds from the
 * positive-resource base and adds a category label and a documentation line.
 */
using System.Linq;

using Common.ODX;
using Common.World;
using Common.Unit;

namespace UnitTemplate.Common {
    [ODXDoc(Name = "XP from number of Enemy units killed", Tip = "Gives XP if player has killed enemy units on map.")]
    public class TXPPart_EnemyUnitKilled : TXPPart_PositiveResource {
        public TXPPart_EnemyUnitKilled() {
        }

        public override string Category {
            get {
                return "Enemy units killed";
            }
        }

        public override string GetDocumentation() {
            // Percent 30 with MaxNb 50 gives "30%: Try to kill 50 enemy units."
            return Percent + "%: Try to kill " + MaxNb + " enemy units.";
        }
    }

}
