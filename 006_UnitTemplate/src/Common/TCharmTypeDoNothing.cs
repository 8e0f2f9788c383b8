/*
 * Defines a charm type with no effect of its own: its documentation is an empty builder and
 * IsUseless always returns false, so it is never reported as pointless on any unit.
 */
using Common.ODX;
using Common.Helper;
using Common.Avatar;
using Common.Unit;
using Message.Ressource;
using Common.Interface;

namespace UnitTemplate.Common
{
    [ODXDoc(Name = "Charm Do Nothing", Tip = "Do nothing charm.")]
    public class TCharmTypeDoNothing : TCharmTypeCommon
    {
        public TCharmTypeDoNothing()
            : base()
        {

        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
        {
            return new TInterfaceBuilderEmpty();
        }
        public override bool IsUseless(TUnit targetUnit)
        {
            return false;
        }
    }
}
