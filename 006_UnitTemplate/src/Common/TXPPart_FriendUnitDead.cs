/*
 * Defines an experience part for the player's own units that died. It uses the negative-resource
 * thresholds and adds a category label and a documentation line.
 */
using System.Linq;

using Common.ODX;
using Common.World;
using Common.Unit;

namespace UnitTemplate.Common {
    [ODXDoc(Name = "XP from number of friend units dead", Tip = "Gives XP if player has minimum friend units killed on map.")]
    public class TXPPart_FriendUnitDead : TXPPart_NegativeResource {
        public TXPPart_FriendUnitDead() {
        }

        public override string Category {
            get {
                return "Friend units dead";
            }
        }

        public override string GetDocumentation() {
            // The text uses MinNb, the full-share bound. Percent 25 with MinNb 3 asks to lose no
            // more than 3 friend units.
            return Percent + "%: Try not to loose more than " + MinNb + " friend units.";
        }
    }

}
