/*
 * Configures an ODX-editable interface builder that opens a dealer. It stores the dealer id and
 * names the concrete builder class by a string.
 */
using Common.Generic;
using Common.ODX;

namespace UnitTemplate.InterfaceBuilder {
    [ODXDoc(Name = "Open Dealer", Tip = "Open Dealer.")]
    public class TInterfaceBuilderDealer : global::Common.Interface.TInterfaceBuilder {
        #region ODX
        /// <summary>
        /// The editor requires DealerId to be strictly positive, so 0 is rejected.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsIntStrictlyPositive(Tip = "Dealer Id")]
        public int DealerId;
        #endregion

        #region Abstract method(s)
        public override string ConcreteInterfaceBuilderClassName {
            get { return "TConcreteInterfaceBuilderDealer"; }
        }
        #endregion

    }

}
