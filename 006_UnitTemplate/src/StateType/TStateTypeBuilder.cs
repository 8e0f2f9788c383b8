/*
 * Abstract base for builders that configure a TStateType by assigning its callbacks in Build. It
 * also provides a shared helper command that propagates a unit's position and orientation once
 * after half a second and then sleeps forever, so the command never finishes.
 */
using Common.CommandBase;
using Common.CommandIA;
using Common.Unit;

namespace UnitTemplate.StateType
{
    public abstract class TStateTypeBuilder : TSuper
    {
        public abstract void Build(TStateType stateType);
        
        public TStateTypeBuilder()
        {
        }
        
        protected TCommand CreatePropagatePositionOrientationCommand()
        {
        	var sequence = new TCommandSequence();
        	
        	sequence.List = new global::Common.Generic.TList<TCommand>();
        	sequence.List.Add(new TCommandWait(0.5));
        	sequence.List.Add(new TCommandCallFunctionWithUnit(PropagatePositionOrientation));

        	// End the command line.
        	sequence.List.Add(new TCommandSleep());
        	
        	return sequence;
        }
        
        private void PropagatePositionOrientation(TUnit unit)
        {
        	unit.PropagatePositionOrientation_IFN();
        }
    }
}
