using Common.Generic;
using Common.ODX;

using UnitTemplate.Common;

namespace UnitTemplate.InterfaceBuilder {
    /// <summary>
    /// Editor entry for the mercenary hiring screen, listing a priced choice of unit types.
    /// </summary>
    [ODXDoc(Name = "Hire Mercenaries", Tip = "Hire Mercenaries.")]
    public class TInterfaceBuilderMercenary : global::Common.Interface.TInterfaceBuilder {
        #region ODX
        /// <summary>
        /// Maximum number of lines. There will never hav more than 10 lines in the view.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsIntBorne(Tip = "Maximum number of buildable units", Min = 1, Max = 10)]
        public int NbBuildableUnit;

        /// <summary>
        /// The list of buildable units
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsListNotEmptyAndConstraintOK(Tip = "Buildable units.")]
        public TList<TUnitTypePrice> BuildableUnits;
        #endregion

        #region Abstract method(s)
        /// <summary>
        /// Must match the concrete builder class name exactly for the screen to be resolved.
        /// </summary>
        public override string ConcreteInterfaceBuilderClassName {
            get { return "TConcreteInterfaceBuilderMercenary"; }
        }
        #endregion

    }

}
