/*
 * Picks the next state for an artifact unit from two values stored on the unit: while no artifact
 * instance has been generated it returns the wait-for-init state, and after that the integer State
 * property maps 0 to Detect, 1 to PreShoot and any other value to PostShoot.
 */
using Common.Unit;
using Common.Helper;
using Common.Geom;
using Common.CommandIA;
using Common.Avatar;

namespace UnitTemplate.UnitType
{
    public class TBrainArtifact : TBrain
    {
        public TBrainArtifact() : base()
        {
            
        }

        protected override global::Common.Unit.TStateType LaunchThink(TUnit unit, out TStateParam stateParam)
        {
            TUnitTemplateArtifact unitTemplate = unit.UnitType as TUnitTemplateArtifact;

            // None of the states chosen here is given a parameter.
            stateParam = null;

            TArtifactInstance artifactInstance = unitTemplate.GetArtifactInstance(unit);

            if (artifactInstance == null)
            {
                return unitTemplate.StateWaitInit;
            }

            int index = unitTemplate.GetState(unit);

            if (index == 0)
            {
                return unitTemplate.StateDetect;
            }
            else if (index == 1)
            {
                return unitTemplate.StatePreShoot;
            }
            else
            {
                return unitTemplate.StatePostShoot;
            }
        }
    }
}
