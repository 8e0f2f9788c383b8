/*
 * Defines an experience part for bonuses caught on the map, reusing the positive-resource
 * thresholds and adding a category label and a documentation line.
 */
using System.Linq;

using Common.ODX;
using Common.World;
using Common.Unit;

namespace UnitTemplate.Common {
    [ODXDoc(Name = "XP from number of Bonus caught", Tip = "Gives XP if player has caught Bonus on map.")]
    public class TXPPart_Bonus : TXPPart_PositiveResource {
        public TXPPart_Bonus() {
        }

        public override string Category {
            get {
                return "Bonus caught";
            }
        }

        public override string GetDocumentation() {
            // Percent 20 with MaxNb 5 gives "20%: Try to catch 5 bonus."
            return Percent + "%: Try to catch " + MaxNb + " bonus.";
        }
    }

}
