/*
 * Defines an experience part for the player's own buildings destroyed. It inherits the
 * negative-resource thresholds, where a lower count is better, and adds a category label and a
 * documentation line.
 */
using System.Linq;

using Common.ODX;
using Common.World;
using Common.Unit;

namespace UnitTemplate.Common {
    [ODXDoc(Name = "XP from number of friend buildings destroyed", Tip = "Gives XP if player has minimum friend buildings destroyed on map.")]
    public class TXPPart_FriendBuildingDestroyed : TXPPart_NegativeResource {
        public TXPPart_FriendBuildingDestroyed() {
        }

        public override string Category {
            get {
                return "Friend buildings destroyed";
            }
        }

        public override string GetDocumentation() {
            // The text quotes MinNb, the count at or under which the full share is won. Percent 10
            // with MinNb 2 asks to lose no more than 2 buildings.
            return Percent + "%: Try not to loose more than " + MinNb + " friend buildings.";
        }
    }

}
