/*
 * Brain for scenery talkers: each think casts the unit's type to TUnitTemplateSceneryTalker and
 * returns that type's detect state, ignoring orders and passing no state parameter.
 */
namespace UnitTemplate.UnitType
{
    using global::Common.CommandBase;
    using global::Common.Unit;

    public class TBrainSceneryTalker: TBrain
    {
        #region Methods

        public TBrainSceneryTalker()
            : base()
        {
        }

        protected override TStateType LaunchThink(TUnit unit, out TStateParam stateParam)
        {
            TUnitTemplateSceneryTalker myself = unit.UnitType as TUnitTemplateSceneryTalker;
            stateParam = null;
            return myself.StateDetect;            
        }

        #endregion Methods
    }
}
