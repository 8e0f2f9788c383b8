/*
 * Shared abstract base for count-based experience parts; it adds no members.
 */
namespace UnitTemplate.Common {
    public abstract class TXPPart_Resource : TXPPart {
    }

}
