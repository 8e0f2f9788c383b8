/*
 * Defines an experience part for enemy buildings destroyed. It inherits the positive-resource
 * thresholds, where a higher count is better, and adds a category label and a documentation line.
 */
using System.Linq;

using Common.ODX;
using Common.World;
using Common.Unit;

namespace UnitTemplate.Common {
    [ODXDoc(Name = "XP from number of Enemy buildings destroyed", Tip = "Gives XP if player has destroyed enemy buildings on map.")]
    public class TXPPart_EnemyBuildingDestroyed : TXPPart_PositiveResource {
        public TXPPart_EnemyBuildingDestroyed() {
        }

        public override string Category {
            get {
                return "Enemy buildings destroyed";
            }
        }

        public override string GetDocumentation() {
            // Percent 15 with MaxNb 4 gives "15%: Try to destroy 4 enemy buildings."
            return Percent + "%: Try to destroy " + MaxNb + " enemy buildings.";
        }
    }

}
