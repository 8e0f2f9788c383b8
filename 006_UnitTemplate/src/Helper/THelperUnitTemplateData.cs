using Common;
using Common.Unit;
using Message.Unit;

namespace UnitTemplate.Helper {
    public class THelperUnitTemplateData {

        /// <summary>
        /// This method retrieves template data associated to a unit type.
        /// </summary>
        public static TUnitTemplateData GetUnitTemplateData(TUnitType unitType) {
            // The unit type must be a TCommonUnitTypeFromTemplate; anything else makes the cast
            // null and the call throws NullReferenceException.
            TUnitTemplateData data = (unitType  as TCommonUnitTypeFromTemplate).GetUnitTemplateData();
            return data;
        }

        /// <summary>
        /// This method retrieves template data associated to a unit.
        /// </summary>
        public static TUnitTemplateData GetUnitTemplateData(TUnit unit) {
            // Delegates to the unit's type, so units of the same type share their template data.
            TUnitTemplateData data = GetUnitTemplateData(unit.UnitType);
            return data;
        }
    }
}
